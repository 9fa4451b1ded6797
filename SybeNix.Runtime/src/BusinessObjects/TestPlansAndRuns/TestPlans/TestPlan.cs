/*
 * Represents a stored test plan. A test plan sits under a test container and owns test
 * environments, test runs and a template tree of planned test units and cases. Only a few scalar
 * fields live on the object. Load fills them from a DataRow, Store writes them back, and Store()
 * and Delete() are wrapped in before/after dependency checks, with the context from the first
 * check handed to the second. Nearly every collection property asks a project-level manager or
 * controller on each access instead of caching, so callers that read one repeatedly should keep
 * the result. Allowed environments, dynamic settings, attributes and test results fall back to the
 * parent container, and to the Project when there is no container.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.AttributeBase;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.DynamicProperties;
using SybeNix.Runtime.Code.BusinessObjects.PersistentCaching;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Reporting;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using Ralvenor.VoyagerLibrary.Data.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement.Actions;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;
using Attribute = SybeNix.Runtime.Code.BusinessObjects.Attributes.Attribute;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans
{
	/// <summary>
	/// Several interfaces are implemented explicitly, so those members are reachable only through
	/// an interface cast, as in ((ITestResultAware)this) further down.
	/// </summary>
	[DebuggerDisplay("ID = {ID}, '{TitleIntelligent}'")]
	public class TestPlan : DBObjectBase, IComparable<TestPlan>, IComparable, ITestResultAware, IHierarchy, IPersistentCacheAware, ITitle, IDynamicSettingsProvider, IAttachmentAware, ISimpleAttachmentAware, IAttributeAware, IDescriptionAware, IOrderPosition, IVisualPathProvider, IReportingResultContainerAware, IPlannedTestCaseVariantsDeepProvider, IAllowedEnvironmentsProvider
	{
		/// <summary>
		/// Permission checks on a plan move on to its test container, looked up from
		/// _testContainerID.
		/// </summary>
		public override IPermittableObject ParentPermittableObject
		{
			get { return TestContainer; }
		}

		public override string UserReadableObjectType
		{
			get { return Properties.Resources.SR_TestPlan_UserReadableObjectType_TestPlan; }
		}

		/// <summary>
		/// Raw description, which may hold image-folder placeholders; Description expands them on
		/// read.
		/// </summary>
		private string _description;
		/// <summary>
		/// Global-mode settings, created lazily on first access and flushed by Store().
		/// </summary>
		private ISettingsArrayAccess _dynamicSettings;
		/// <summary>
		/// User-mode settings, created lazily and flushed by Store().
		/// </summary>
		private ISettingsArrayAccess _dynamicSettingsUser;
		/// <summary>
		/// Machine-mode settings, created lazily and flushed by Store().
		/// </summary>
		private ISettingsArrayAccess _dynamicSettingsUserMachine;
		private string _name;
		private int _orderPosition;
		/// <summary>
		/// Ancestor ID string produced by HierarchyHelper in RecalculateParentHierarchyIDs. Store()
		/// writes an empty value as DBNull.
		/// </summary>
		private string _parentHierarchyIDs;
		/// <summary>
		/// Only the container ID is held, and TestContainer resolves it through the manager on each
		/// read. 0 means no container: the setter stores 0 for null, and Store(row) writes 0 as
		/// DBNull.
		/// </summary>
		private int _testContainerID;


		/// <summary>
		/// Builds a new tree on every read; PlannedTestUnitController fills it starting from this
		/// plan.
		/// </summary>
		public ITree<PlannedTestUnitOrCaseHolder> TemplateChildItems
		{
			get
			{
				var result = NodeTree<PlannedTestUnitOrCaseHolder>.NewTree();
				PlannedTestUnitController.DoGetChildItems(this, null, result, null, null);
				return result;
			}
		}

		/// <summary>
		/// Builds the entire deep-flat case list only to return its first entry. Returns null when
		/// the template has no cases.
		/// </summary>
		public PlannedTestCase TemplateFirstPlannedTestCase
		{
			get
			{
				PlannedTestCaseCollection tpcs = TemplateAllPlannedTestCasesDeepFlat;
				if (tpcs.Count > 0)
					return tpcs[0];
				return null;
			}
		}

		/// <summary>
		/// Each root unit in turn lets the controller append all cases beneath it into one shared
		/// collection, so cases come out grouped by root in root order.
		/// </summary>
		public PlannedTestCaseCollection TemplateAllPlannedTestCasesDeepFlat
		{
			get
			{
				PlannedTestCaseCollection result = new PlannedTestCaseCollection();
				foreach (PlannedTestUnit tpu in TemplateRootPlannedTestUnits)
				{
					PlannedTestUnitController.DoGetAllPlannedTestCasesDeepFlat(tpu, result);
				}
				return result;
			}
		}

		/// <summary>
		/// Each root is added before the controller appends its descendants. For roots A and B,
		/// where A contains A1, the result begins A, A1 and then continues with B and B's
		/// descendants.
		/// </summary>
		public PlannedTestUnitCollection TemplateAllPlannedTestUnitsDeepFlat
		{
			get
			{
				PlannedTestUnitCollection result = new PlannedTestUnitCollection();
				foreach (PlannedTestUnit tpu in TemplateRootPlannedTestUnits)
				{
					result.Add(tpu);
					PlannedTestUnitController.DoGetAllPlannedTestUnitsDeepFlat(tpu, result);
				}
				return result;
			}
		}

		/// <summary>
		/// Every template helper above and below starts from this manager call, so each of their
		/// reads queries the manager again.
		/// </summary>
		public PlannedTestUnitCollection TemplateRootPlannedTestUnits
		{
			get { return Project.TestRunManager.GetRootTemplatePlannedTestSuits(this); }
		}

		public bool TemplateHasChildren
		{
			get { return TemplateRootPlannedTestUnits.Count > 0; }
		}

		public PlannedTestUnitCollection TemplateAllPlannedTestUnits
		{
			get { return Project.TestRunManager.GetAllTemplatePlannedTestSuits(this); }
		}

		public PlannedTestCaseCollection TemplateAllPlannedTestCases
		{
			get { return Project.TestRunManager.GetAllTemplatePlannedTestCases(this); }
		}

		public TestEnvironmentCollection TestEnvironments
		{
			get { return Project.TestEnvironmentManager.GetAllTestEnvironments(this); }
		}

		/// <summary>
		/// The setter only records the ID (0 for null); nothing reaches the database until Store()
		/// or SetAndStoreNewParent runs.
		/// </summary>
		public TestContainer TestContainer
		{
			get { return Project.TestContainerManager.GetTestContainerByID(_testContainerID); }
			set { _testContainerID = (value == null ? 0 : value.ID); }
		}

		/// <summary>
		/// Also serves as the type key passed to the attachment, attribute and persistent-cache
		/// interfaces.
		/// </summary>
		public override string TableName
		{
			get { return "TestPlans"; }
		}

		public override string ShortTableName
		{
			get { return "TP"; }
		}

		protected internal override string RelativeHtmlEditorInlineImagesFolderPath
		{
			get { return "TestPlan"; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public TestRunCollection TestRuns
		{
			get { return Project.TestRunManager.GetAllTestRuns(this); }
		}

		/// <summary>
		/// Returns the largest OrderPosition among rows with no test run and no parent that belong
		/// to this plan, which means the top-level template units. The query is registered under
		/// the "RunnableTestSuits" cache key. The ID is formatted straight into the SQL text.
		/// </summary>
		public int TemplateHighestRootPlannedTestSuitOrderPosition
		{
			get
			{
				return
					ConvertHelper.ToInt32(
					                      Project.DataQuerier.ExecuteValue(
					                                                       string.Format(
					                                                                     @"SELECT MAX([OrderPosition]) 
							FROM [RunnableTestSuits] 
							WHERE [TestRunID] IS NULL AND [ParentID] IS NULL
							AND [TestPlanID]={0}", ID),
					                                                       new DataCacheInformation("RunnableTestSuits")));
			}
		}

		public bool HasTemplateRootPlannedTestUnits
		{
			get { return TemplateRootPlannedTestUnits.Count > 0; }
		}

		public bool HasTestRuns
		{
			get { return TestRuns.Count > 0; }
		}

		#region IAllowedEnvironmentsProvider Members

		/// <summary>
		/// Clearing the stored value makes the getter fall back to the container's list, or to
		/// every project environment when there is no container.
		/// </summary>
		void IAllowedEnvironmentsProvider.RevertAllowedEnvironmentNamesToParent()
		{
		    ((IAllowedEnvironmentsProvider) this).AllowedEnvironmentNames = null;
		}

		string[] IAllowedEnvironmentsProvider.AllowedEnvironmentNames
		{
			// Environment names are resolved in three steps. Project names are trimmed first. If
			// this plan stores nothing, the container's answer is used, or every name when there
			// is no container. Otherwise the stored string is split on "---###---", trimmed, and
			// filtered to names that still exist, keeping the stored order. Example: stored
			// "Win---###--- Linux---###---Mac" with project names Win and Linux gives ["Win",
			// "Linux"]; Mac is dropped.
			get
			{
				List<string> all =
					SybeNixStringHelper.Trim(
						new List<string>(Project.TestEnvironmentManager.GetAllEnvironmentNames()));
			    var thisNames = DynamicSettings["AllowedEnvironmentNames"] as string;
				if (string.IsNullOrEmpty(thisNames))
				{
					TestContainer testContainer = TestContainer;
					return (!IsNullOrEmpty(testContainer)) ? ((IAllowedEnvironmentsProvider) testContainer).AllowedEnvironmentNames : all.ToArray();
				}
				else
				{
					string[] thisNamesArray =
						SybeNixStringHelper.Trim(thisNames.Split(new [] {"---###---"},
						                                        StringSplitOptions.RemoveEmptyEntries));
					return thisNamesArray.Where(all.Contains).ToArray();
				}
			}
			set
			{
			    // A null or empty array removes the setting, which restores inheritance from the
			    // container.
			    if (value == null || value.Length <= 0)
			    {
			        DynamicSettings["AllowedEnvironmentNames"] = null;
			    }
			    else
			    {
                    // Names unknown to the project are dropped before joining. If all of them are
                    // dropped, the stored value is an empty string, and the getter treats that as
                    // unset and falls back to the parent.
                    List<string> all =
                        new List<string>(Project.TestEnvironmentManager.GetAllEnvironmentNames());
                    DynamicSettings["AllowedEnvironmentNames"] =
                        string.Join("---###---", value.Where(all.Contains).ToArray());				    
			    }
			}
		}

		#endregion

		#region IAttachmentAware Members

		void IAttachmentAware.DeleteAllAttachments()
		{
			AttachmentManager.DeleteAllAttachments(this);
		}

		public AttachmentCollection Attachments
		{
			get { return Project.AttachmentManager.GetAttachmentsForObject(this); }
		}

		/// <summary>
		/// Inherited attachments are computed by TestPlanManager, not by this object.
		/// </summary>
		public AttachmentCollection EffectiveInheritedAttachments
		{
			get { return Project.TestPlanManager.GetEffectiveInheritedEffectiveInheritedAttachments(this); }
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

		#region IAttributeAware Members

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

		/// <summary>
		/// Uses the project's default attribute style for test plans, or 0 when none is configured.
		/// </summary>
		int IAttributeAware.AttributeStyleIDForNewAttributes
		{
			get
			{
				AttributeStyle result = Project.Settings.SettingsAttributeStyles.DefaultAttributeStyleForTestPlans;
				if (!IsNullOrEmpty(result))
					return result.ID;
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
		/// In the attribute hierarchy the parent is the container and the children are this plan's
		/// test runs; the IHierarchy children are the test environments instead.
		/// </summary>
		IAttributeAware IAttributeAware.ParentAttributeAware
		{
			get { return TestContainer; }
		}

		IAttributeAware[] IAttributeAware.ChildAttributeAwares
		{
			get
			{
				var result = new List<IAttributeAware>();
				result.AddRange(TestRuns.ToArray());
				return result.ToArray();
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

		#endregion

		#region IComparable Members

		/// <summary>
		/// In mixed lists a plan sorts after any TestContainer (it returns 1). Any other object,
		/// null included, compares as equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			var t = obj as TestPlan;
			if (t != null)
				return CompareTo(t);
			var c = obj as TestContainer;
			if (c != null)
				return 1;
			return 0;
		}


		/// <summary>
		/// Sorts by OrderPosition, then by ID, then by case-insensitive name. Example: position 2,
		/// ID 5 against position 2, ID 9 gives a negative result from the ID comparison. The name
		/// matters only when position and ID are both equal.
		/// </summary>
		public int CompareTo(TestPlan other)
		{
			if (_orderPosition == other._orderPosition)
			{
				if (_id == other._id)
				{
					return
						string.Compare(_name, other._name, StringComparison.OrdinalIgnoreCase);
				}
				return _id.CompareTo(other._id);
			}
			return _orderPosition.CompareTo(other._orderPosition);
		}

		#endregion

		#region IDescriptionAware Members

		/// <summary>
		/// Writes store the raw text, but reads expand image-folder placeholders, so a value read
		/// back can differ from the value written.
		/// </summary>
		public string Description
		{
			get { return GetDescription(true); }
			set { _description = value; }
		}


		public string PlainTextDescription
		{
			get { return GetPlainTextDescription(true); }
		}

		/// <summary>
		/// Removes HTML tags from the expanded Description, then cleans up the remaining HTML
		/// entities.
		/// </summary>
		public string GetPlainTextDescription(bool expandImagePaths)
		{
			return SybeNixHtmlHelper.CleanupHtmlEntities(SybeNixHtmlHelper.StripHtmlTags(Description));
		}

		public string EffectiveInheritedDescription
		{
			get { return GetEffectiveInheritedDescription(true); }
		}

		/// <summary>
		/// The inherited description is resolved by TestPlanManager.
		/// </summary>
		public string GetEffectiveInheritedDescription(bool expandImagePaths)
		{
			return Project.TestPlanManager.GetEffectiveInheritedDescription(this, expandImagePaths);
		}

		public bool IsEffectiveInheritedDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(EffectiveInheritedDescription); }
		}

		public string GetDescription(bool expandImagePaths)
		{
		    return ExpandImageFolderPathPlaceHolders(_description, expandImagePaths);
		}

		/// <summary>
		/// Checks the raw stored HTML without expanding placeholders.
		/// </summary>
		public bool IsDescriptionEmpty
		{
			get { return SybeNixHtmlHelper.IsHtmlEmpty(_description); }
		}

		#endregion

		#region IDynamicSettingsProvider Members

		/// <summary>
		/// Settings inheritance goes to the container, or straight to the Project when the plan has
		/// no container.
		/// </summary>
		public IDynamicSettingsProvider ParentDynamicSettingsProvider
		{
			get
			{
				TestContainer tc = TestContainer;
				if (IsNullOrEmpty(tc))
					return Project;
				return tc;
			}
		}

		public IDynamicSettingsProvider RootSettingsProvider
		{
			get { return Project; }
		}

		/// <summary>
		/// The same instance is kept until CopyFrom clears it. Store() flushes all three modes, so
		/// a mode never read before is created at that moment.
		/// </summary>
		public ISettingsArrayAccess DynamicSettings
		{
			get
			{
				return _dynamicSettings ??
				       (_dynamicSettings =
				        new PersistentDynamicSettings(Project, this, true,
				                                      PersistentDynamicSettings.SettingsModes.Global));
			}
		}

		public ISettingsArrayAccess DynamicSettingsUser
		{
			get
			{
				return _dynamicSettingsUser ??
				       (_dynamicSettingsUser =
				        new PersistentDynamicSettings(Project, this, true,
				                                      PersistentDynamicSettings.SettingsModes.User));
			}
		}

		public ISettingsArrayAccess DynamicSettingsUserMachine
		{
			get
			{
				return _dynamicSettingsUserMachine ??
				       (_dynamicSettingsUserMachine =
				        new PersistentDynamicSettings(Project, this, true,
				                                      PersistentDynamicSettings.SettingsModes.Machine));
			}
		}

		int IDynamicSettingsProvider.OwnerID
		{
			get { return ID; }
		}

		/// <summary>
		/// Uses the runtime type name, so a subclass would key its settings under its own name.
		/// </summary>
		string IDynamicSettingsProvider.OwnerTypeName
		{
			get { return GetType().Name; }
		}

		#endregion

		#region IHierarchy Members

		int IHierarchy.HierarchyItemID
		{
			get { return ID; }
		}

		string IHierarchy.HierarchyItemTypeName
		{
			get { return ShortTableName; }
		}

		IHierarchy IHierarchy.ParentHierarchyItem
		{
			get { return TestContainer; }
		}

		int IHierarchy.ParentHierarchyItemID
		{
			get { return _testContainerID; }
		}

		/// <summary>
		/// The hierarchy children are the plan's test environments; test runs do not appear here.
		/// </summary>
		IHierarchy[] IHierarchy.ChildHierarchyItems
		{
			get
			{
				var result = new List<IHierarchy>();
				result.AddRange(TestEnvironments.ToArray());
				return result.ToArray();
			}
		}

		string IHierarchy.ParentHierarchyIDs
		{
			get { return _parentHierarchyIDs; }
		}

		/// <summary>
		/// Sets the field and persists the value straight to the TestPlans row with a parameterized
		/// UPDATE, without going through Store().
		/// </summary>
		void IHierarchy.RecalculateParentHierarchyIDs()
		{
			string calculate = HierarchyHelper.RecalculateParentHierarchyIDs(this);
			_parentHierarchyIDs = calculate;

			Project.DataQuerier.ExecuteNonQuery("UPDATE [TestPlans] SET [ParentHierarchyIDs]=@IDs WHERE [ID]=@ID",
			                                    Project.DataQuerier.CreateParameterCollection(
			                                                                                  Project.DataQuerier.
			                                                                                  	CreateParameter("@IDs",
			                                                                                  	                calculate),
			                                                                                  Project.DataQuerier.
			                                                                                  	CreateParameter("@ID",
			                                                                                  	                ID)),
			                                    new DataCacheInformation("TestPlans"));
		}

		/// <summary>
		/// Updates the in-memory container ID and writes only the TestContainerID column at once. A
		/// null parent stores 0. ParentHierarchyIDs is not recomputed here;
		/// RecalculateParentHierarchyIDs does that separately.
		/// </summary>
		public void SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode)
		{
			_testContainerID = (parent == null ? 0 : parent.HierarchyItemID);

			Project.DataQuerier.ExecuteNonQuery(string.Format(
				                                    @"UPDATE [TestPlans]
					SET [TestContainerID]={0} 
					WHERE [ID]={1}", _testContainerID, ID), new DataCacheInformation("TestPlans"));
		}

		HierarchyRootType IHierarchy.RootType
		{
			get { return HierarchyRootType.TestPlanSection; }
		}

		#endregion

		#region IOrderPosition Members

		public int OrderPosition
		{
			get { return _orderPosition; }
			set { _orderPosition = value; }
		}

		/// <summary>
		/// Persists only the current _orderPosition; assigning OrderPosition alone changes nothing
		/// in the database.
		/// </summary>
		void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback, AsynchronousMode asynchronousMode, object userValue)
		{
			Project.DataQuerier.ExecuteNonQuery(
				string.Format("UPDATE [TestPlans] SET [OrderPosition]={0} WHERE [ID]={1}", _orderPosition, ID),
				new DataCacheInformation("TestPlans"));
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

		/// <summary>
		/// Every persistent-cache member below hands this object to PersistentCacheManager, which
		/// keys entries by the ID and Type shown above.
		/// </summary>
		PersistentCacheItemCollection IPersistentCacheAware.PersistentCacheItems
		{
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

		#region IPlannedTestCaseVariantsDeepProvider Members

		/// <summary>
		/// Unlike the other deep-flat collectors further down, this one skips environments that
		/// AllowedTestEnvironmentHelper rejects for this plan. Before each allowed environment it
		/// checks both the caller's cancelable (when itemGetInformation is given) and the
		/// thread-pool cancel flag.
		/// </summary>
		public PlannedTestCaseVariantCollection
			GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation)
		{
			var result = new PlannedTestCaseVariantCollection();

			foreach (TestEnvironment te in TestEnvironments)
			{
			    if (AllowedTestEnvironmentHelper.IsAllowedEnvironment(te, this))
			    {
			        CancelHelper.CheckThrowCancel(itemGetInformation == null ? null : itemGetInformation.Cancelable, null);
			        ThreadPoolManager.CheckWantCancel();
			        result.AddRange(te.GetAllPlannedTestCaseVariantsDeepFlat(itemGetInformation));
			    }
			}

			return result;
		}

		#endregion

		#region IReportingResultContainerAware Members

		/// <summary>
		/// The walk and the optional inclusion of untested items are done entirely by
		/// TestResultItemController.
		/// </summary>
		public PlannedTestCaseResultItemCollection
			GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation, bool addNotTestedOnesToo)
		{
			return
				new TestResultItemController(Project).
					GetAllPlannedTestCaseVariantResultItemsDeepFlat(this, itemGetInformation, addNotTestedOnesToo);
		}


		public string ProjectName
		{
			get { return Project.Name; }
		}


		public int ElementID
		{
			get { return ID; }
		}


		public string ElementName
		{
			get { return Name; }
		}

		/// <summary>
		/// Returns the name of the cumulated result, or null when the cumulation info is null or
		/// empty.
		/// </summary>
		public string CumulatedResultName
		{
			get
			{
				TestResultCumulationInfo trci = ((ITestResultAware)this).GetCumulatedTestResult(null);
				if (!TestResultCumulationInfoHelper.IsNullOrEmpty(trci))
				{
					return trci.TestResult.Name;
				}
				return null;
			}
		}

		#endregion

		#region ITestResultAware Members

		/// <summary>
		/// In the result hierarchy the parent is the container, and ParentTestResultID is its ID.
		/// </summary>
		int ITestResultAware.ParentTestResultID
		{
			get { return _testContainerID; }
		}

		ITestResultAware ITestResultAware.ParentTestResultAware
		{
			get { return TestContainer; }
		}

		/// <summary>
		/// Results roll up from the plan's test runs.
		/// </summary>
		ITestResultAware[] ITestResultAware.ChildTestResultAwares
		{
			get
			{
				var result = new List<ITestResultAware>();
				result.AddRange(TestRuns.ToArray());
				return result.ToArray();
			}
		}

		/// <summary>
		/// A plan never carries its own result; it has one only as a cumulation of its children.
		/// </summary>
		bool ITestResultAware.HasOwnTestResult
		{
			get { return false; }
		}

		TestResultCumulationInfo ITestResultAware.GetCumulatedTestResult(object userState)
		{
			return TestResultController.IntelliGetCumulatedTestResult(this, userState);
		}

		/// <summary>
		/// Only environments that have test runs take part. Starting from TestResult.Null, each
		/// one's live result is merged in with its IsRelevantForParent flag, so environments E1 and
		/// E2 give Merge(Merge(Null, E1), E2). CheckTransformNullEmpty then normalizes the total.
		/// With no such environments the result is TestResult.Empty.
		/// </summary>
		TestResultCumulationInfo ITestResultAware.GetLiveCalculatedCumulatedTestResult(object userState)
		{
			TestEnvironmentCollection tes = Project.TestEnvironmentManager.GetAllTestEnvironmentsWithTestRuns(this);

			if (tes.Count > 0)
			{
				var tro = new TestResultCumulationInfo { TestResult = TestResult.Null };

				return TestResultController.CheckTransformNullEmpty(tes.
					Aggregate(
						tro,
						(current, environment) => TestResultMergeController.MergeTestResults(Project, 
                            current, 
                            ((ITestResultAware)environment).GetLiveCalculatedCumulatedTestResult(userState),
                            ((ITestResultAware)environment).IsRelevantForParent)));
			}

			return TestResult.Empty;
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

		bool ITestResultAware.IsRelevantForParent
		{
			get { return true; }
		}

		#endregion

		#region ITitle Members

		public string Title
		{
			get { return Name; }
			set { Name = value; }
		}

		public string TitleIntelligent
		{
			get { return Name; }
		}

		#endregion

		#region IVisualPathProvider Members

		/// <summary>
		/// Joins the container path, the separator and the name with spaces, then trims. With no
		/// container the leading blanks are trimmed away, so the result is just the name.
		/// </summary>
		public string FullVisualPath
		{
			get
			{
				TestContainer tfg = TestContainer;
				return string.Format("{0} {1} {2}",
				                     (tfg == null ? "" : tfg.FullVisualPath),
				                     (tfg == null ? "" : TestUnit.VisualPathSeparator), Name).Trim();
			}
		}

		/// <summary>
		/// Returns the container's path, or an empty string when there is no container.
		/// </summary>
		public string FullVisualParentPath
		{
			get
			{
				TestContainer tfg = TestContainer;
				if (tfg != null)
					return tfg.FullVisualPath;
				return string.Empty;
			}
		}

		/// <summary>
		/// Same layout as FullVisualPath, but built on the container's numbered path.
		/// </summary>
		public string NumberedFullVisualPath
		{
			get
			{
				TestContainer tfg = TestContainer;
				return string.Format("{0} {1} {2}",
				                     (tfg == null ? "" : tfg.NumberedFullVisualPath),
				                     (tfg == null ? "" : TestUnit.VisualPathSeparator), Name).Trim();
			}
		}

		#endregion

		/// <summary>
		/// Shows the raw container ID next to the base properties.
		/// </summary>
		public override void AddToPropertyGrid(Code.Sys.Properties.ExtendedPropertyTable grid)
		{
			base.AddToPropertyGrid(grid);
			grid[Properties.Resources.SR_AddToPropertyGrid_TestContainerID] = _testContainerID;
		}

		public ITree<PlannedTestUnitOrCaseHolder> TemplateAsTree()
		{
			return TemplateChildItems;
		}

		public PlannedTestCaseCollection GetTemplateAllSynchronizablePlannedTestCasesDeepFlat()
		{
			return Project.TestRunManager.GetAllTemplateSynchronizablePlannedTestCasesDeepFlat(this);
		}

		/// <summary>
		/// Each direct child of items is cloned into this plan through TestRunCloneController, with
		/// no run or environment given. The object created for the first child is returned; when
		/// items has no children the result is null.
		/// </summary>
		public DBObjectBase TemplateFillWithTestUnitsAndTestCases(ITree<TestUnitOrCaseOrVariantHolder> items, TestCaseVariantValueCollectionCollection testCaseVariantValues)
		{
		    DBObjectBase result = null;
			var i = 0;
		    foreach (INode<TestUnitOrCaseOrVariantHolder> sub in items.DirectChildren.Nodes)
			{
                var newObject = Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunCloneController.DoFillWithTestUnitsAndTestCases(this, null, null, sub, testCaseVariantValues);
			    if (i == 0)
			    {
			        result = newObject;
			    }
			    i++;
			}
		    return result;
		}

		#region DBObjectBase Members

		/// <summary>
		/// The context from the BeforeLoad check is passed to the AfterLoad check, so both calls
		/// belong to one load. The cached settings instances are not reset here.
		/// </summary>
		public override void Load([NotNull] DataRow row)
		{
			DependencyCheckContext beforeContext =
				Project.DependencyManager.
					CheckDependencies(new DependencyCheckInformation{Item = this, CheckMode = DependencyCheckMode.BeforeLoad, OperationMode = DependencyOperationMode.FullObject}, DependencyCheckContext.Empty);

			base.Load(row);

			DBHelper.ReadField(out _testContainerID, row["TestContainerID"]);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _parentHierarchyIDs, row["ParentHierarchyIDs"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _orderPosition, row["OrderPosition"]);
			Project.DependencyManager.
				CheckDependencies(new DependencyCheckInformation{Item = this, CheckMode = DependencyCheckMode.AfterLoad, OperationMode = DependencyOperationMode.FullObject},
				                  beforeContext);
		}

		/// <summary>
		/// Stores a zero container ID and an empty ParentHierarchyIDs as DBNull; the other fields
		/// are written as they are.
		/// </summary>
		protected internal override void Store(DataRow row)
		{
			base.Store(row);
			row["TestContainerID"] = DBHelper.WriteField(_testContainerID, NullBehaviour.ConvertZeroToDBNull);
			row["Name"] = DBHelper.WriteField(_name);
			row["ParentHierarchyIDs"] = DBHelper.WriteField(_parentHierarchyIDs, NullBehaviour.ConvertEmptyStringToDBNull);
			row["Description"] = DBHelper.WriteField(_description);
			row["OrderPosition"] = DBHelper.WriteField(_orderPosition);
		}

		/// <summary>
		/// Gathers cases from every test environment, checking for a thread-pool cancel before each
		/// one.
		/// </summary>
		public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
		{
			var result = new PlannedTestCaseCollection();

			foreach (TestEnvironment te in TestEnvironments)
			{
				ThreadPoolManager.CheckWantCancel();
				result.AddRange(te.GetAllPlannedTestCasesDeepFlat(itemGetInformation));
			}

			return result;
		}

		/// <summary>
		/// Environments have no nested environments, so the direct list is already the complete
		/// set.
		/// </summary>
		public TestEnvironmentCollection GetAllTestEnvironmentsDeepFlat(ItemGetInformation itemGetInformation)
		{
			return TestEnvironments;
		}

		/// <summary>
		/// Gathers units from every environment, checking for a thread-pool cancel before each one.
		/// </summary>
		public PlannedTestUnitCollection GetAllPlannedTestUnitsDeepFlat(ItemGetInformation itemGetInformation)
		{
			var result = new PlannedTestUnitCollection();

			foreach (TestEnvironment te in TestEnvironments)
			{
				ThreadPoolManager.CheckWantCancel();
				result.AddRange(te.GetAllPlannedTestUnitsDeepFlat(itemGetInformation));
			}

			return result;
		}

		/// <summary>
		/// Runs are collected through the environments and share the caller's adHocCache.
		/// </summary>
		public TestRunCollection GetAllTestRunsDeepFlat(AdHocBusinessLogicCache adHocCache)
		{
			var result = new TestRunCollection();

			foreach (TestEnvironment te in TestEnvironments)
			{
				ThreadPoolManager.CheckWantCancel();
				result.AddRange(te.GetAllTestRunsDeepFlat(adHocCache));
			}

			return result;
		}

		// ----------------------------------------------------
		// Store
		// ----------------------------------------------------
		public override void Store()
		{
			// The steps run in a fixed order. The before-store dependency check comes first. Then
			// the plan's own row is written, then the base entry, and then the settings are
			// flushed. The after-store check receives the context from the first check.
			DependencyCheckContext beforeContext =
				Project.DependencyManager.
					CheckDependencies(new DependencyCheckInformation{Item = this, CheckMode = DependencyCheckMode.BeforeStore, OperationMode = DependencyOperationMode.FullObject}, DependencyCheckContext.Empty);

			// Main object
			using (IAdoNetUpdater da = Project.DataQuerier.CreateUpdater())
			{
				// Selects the row by ID and takes the matching row or adds a new one; _id is
				// passed by reference so the updater can write the ID back.
				da.Open(new DataCacheInformation("TestPlans"), string.Format("SELECT * FROM [TestPlans] WHERE [ID]={0}", ID), Project.DataQuerier.CreateParameterCollection());
				DataRow row = da.CheckGetOrAddNewRow();

				Store(row);

				da.Update(ref _id, "TestPlans");
			}

			// Base table entry
			base.Store();
            
            // Finally we have to store the settings-container
            ((PersistentDynamicSettings)DynamicSettings).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUser).Flush();
            ((PersistentDynamicSettings)DynamicSettingsUserMachine).Flush();

			Project.DependencyManager.
				CheckDependencies(new DependencyCheckInformation{Item = this, CheckMode = DependencyCheckMode.AfterStore, OperationMode = DependencyOperationMode.FullObject},
				                  beforeContext);
		}

		// ----------------------------------------------------
		// Delete
		// ----------------------------------------------------
		public override void Delete()
		{
			// Deletes dependants first: test runs, then template units, then template cases. After
			// that come the plan row and the base entry, all between the before- and after-delete
			// dependency checks.
			DependencyCheckContext beforeContext =
				Project.DependencyManager.
					CheckDependencies(new DependencyCheckInformation{Item = this, CheckMode = DependencyCheckMode.BeforeDelete, OperationMode = DependencyOperationMode.FullObject}, DependencyCheckContext.Empty);


			// Delete in/for other objects
			foreach (TestRun tr in TestRuns)
			{
				tr.Delete();
			}
			foreach (PlannedTestUnit tpu in TemplateAllPlannedTestUnitsDeepFlat)
			{
				tpu.Delete();
			}
			foreach (PlannedTestCase tpc in TemplateAllPlannedTestCasesDeepFlat)
			{
				tpc.Delete();
			}

			Project.DataQuerier.ExecuteNonQuery(string.Format("DELETE FROM [TestPlans] WHERE [ID]={0}", ID),
			                                    new DataCacheInformation("TestPlans"));

			// Base table entry
			base.Delete();

			Project.DependencyManager.
				CheckDependencies(new DependencyCheckInformation{Item = this, CheckMode = DependencyCheckMode.AfterDelete, OperationMode = DependencyOperationMode.FullObject},
				                  beforeContext);
		}

		/// <summary>
		/// Combines the result items of each test run in TestRuns order.
		/// </summary>
		public PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItems()
		{
			var result = new PlannedTestCaseResultItemCollection();
			foreach (TestRun tr in TestRuns)
			{
				result.AddRange(tr.GetAllPlannedTestCaseResultItems());
			}
			return result;
		}

		/// <summary>
		/// An empty object has no database row, so reloading is skipped; otherwise the row is
		/// fetched again through TestPlanManager and passed to Load.
		/// </summary>
		public override void Reload()
		{
			if (!IsEmpty)
				Load(Project.TestPlanManager.GetTestPlanByIDCore(ID));
		}

		/// <summary>
		/// Copies the stored fields from another plan, including its container ID and
		/// ParentHierarchyIDs, then copies the inline images referenced by the description.
		/// </summary>
		public override void CopyFrom(DBObjectBase source, AttributeMaterialization attributeMaterialization)
		{
			base.CopyFrom(source, attributeMaterialization);
			var src = (TestPlan) source;

			_description = src._description;
			_name = src._name;
			_parentHierarchyIDs = src._parentHierarchyIDs;
			_testContainerID = src._testContainerID;
			_orderPosition = src._orderPosition;
		    // The settings instances are not shared. They are created again lazily, bound to this
		    // plan as their owner.
		    _dynamicSettings = null;
		    _dynamicSettingsUser = null;
		    _dynamicSettingsUserMachine = null;
            // Runs after _description has been copied, so the images referenced by the new
            // description are copied for this plan.
            InlineImageCopyController.CopyInlineImages(source, this, _description);
		}

        /// <summary>
        /// Keeps a run if the user has any permission on the plan, any permission on that run, or
        /// the ProjectManager role. A plan-level permission therefore admits every run.
        /// </summary>
        public TestRunCollection GetTestRunsAC(User currentUser)
        {
            var result = new TestRunCollection();
            result.AddRange(TestRuns.Where(
                testRun =>
                ((Project.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, this, AllowedObjectPermissions.Any,
                    ChildCheckMode.Deep))
                || (Project.ObjectPermissionManager.HasUserPermissionOnObject(currentUser, testRun, AllowedObjectPermissions.Any,
                   ChildCheckMode.Deep))
                || (UserManager.UserHasRole(currentUser, UserRole.ProjectManager))
            )));
            return result;
        }

        /// <summary>
        /// Keeps a top-level template unit if the user has any permission on it or holds the
        /// ProjectManager role.
        /// </summary>
        public PlannedTestUnitCollection GetTemplateRootPlannedTestUnitsAC(User user)
        {
            var result = new PlannedTestUnitCollection();
            result.AddRange(
                TemplateRootPlannedTestUnits.Where(
                    templateRootPlannedTestUnit =>
                    ((Project.ObjectPermissionManager.HasUserPermissionOnObject(user, templateRootPlannedTestUnit,
                                                                                    AllowedObjectPermissions.Any,
                                                                                    ChildCheckMode.Deep))
                     || (UserManager.UserHasRole(user, UserRole.ProjectManager))
                    )));
            return result;
        }
		#endregion
	}
}
