/*
 * Loads a project's test plans from the TestPlans table and resolves inherited descriptions and
 * attachments for hierarchy items. Every query goes through the project's data querier with cache
 * information tagged "TestPlans", and the base class's row and table loaders turn the rows into
 * TestPlan objects. Root plans, those with no TestContainerID, are the starting point for both the
 * permission-filtered listing and the flattened planned-test-case listing. The two inheritance
 * methods climb the hierarchy recursively through ParentHierarchyItem until a level supplies
 * content or the chain ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.DataDiff;
using Ralvenor.VoyagerLibrary.Tools.Nodes.LinkedNodes;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Logging;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestCaseResults;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.ExportedTestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.XmlSerializer.Tools.XmlSerializerAbstraction;
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans
{
	public class TestPlanManager : DBObjectsManagerBase, IDynamicObjectDiscoverer
	{
		#region Constructors (1) 

		public TestPlanManager(Project project)
			: base(project)
		{
		} // end constructor 

		#endregion Constructors 

		#region Implementation of IDynamicObjectDiscoverer

		/// <summary>
		/// Answers dynamic lookups only for the table name that a freshly constructed TestPlan
		/// reports as its own; any other table name yields null.
		/// </summary>
		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
		{
			if (tableName == new TestPlan().TableName)
				return GetTestPlanByID(id);
			else
				return null;
		}

		#endregion
		#region Methods 

		/// <summary>
		/// Runs a parameterized single-row query by ID and returns the raw DataRow, which
		/// GetTestPlanByID then wraps into a TestPlan object.
		/// </summary>
		internal DataRow GetTestPlanByIDCore(int id)
		{
			const string SQL = @"SELECT *
						FROM [TestPlans]
						WHERE [ID]=@ID";

			var dataCache = new DataCacheInformation("TestPlans");
			return Project.DataQuerier.ExecuteRow(SQL, Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", id)), dataCache);
		}

		/// <summary>
		/// Asks each root test plan for its own deep flat list of planned test cases and appends
		/// the results in the order the root plans were returned.
		/// </summary>
		public PlannedTestCaseCollection GetAllPlannedTestCasesDeepFlat(ItemGetInformation itemGetInformation)
		{
			var ret = new PlannedTestCaseCollection();

			foreach (TestPlan testPlan in GetAllRootTestPlans())
				ret.AddRange(testPlan.GetAllPlannedTestCasesDeepFlat(itemGetInformation));

			return ret;
		}
		public TestPlan GetTestPlanByID(int id)
		{
			return LoadObjectFromRow<TestPlan>(GetTestPlanByIDCore(id));
		}
		/// <summary>
		/// Only builds the object in memory and binds it to this manager through OwningManager; no
		/// query is run here.
		/// </summary>
		public TestPlan CreateNewTestPlan()
		{
			var testPlan = new TestPlan { OwningManager = this };
			return testPlan;
		}
		public TestPlanCollection GetTestPlansByIDs(int[] ids)
		{
			// Null or empty input returns an empty collection without querying, since an empty IN
			// list would not form a valid statement.
			if (ids == null || ids.Length <= 0)
				return new TestPlanCollection();

			// The IDs are written into the SQL text instead of being passed as parameters; for ids
			// {3, 17} the clause becomes WHERE [ID] IN (3,17).
			return new TestPlanCollection(LoadArrayFromTable<TestPlan>(
				Project.DataQuerier.ExecuteTable(string.Format(@"SELECT *
									FROM [TestPlans]
									WHERE [ID] IN ({0})", string.Join(",", convertArray(ids))), new DataCacheInformation("TestPlans"))));
		}
		/// <summary>
		/// Formats with the invariant culture so each ID renders as plain digits with a "-" sign,
		/// whatever the current thread's culture settings are.
		/// </summary>
		static string[] convertArray(int[] ids)
		{
			return Array.ConvertAll(ids, intParameter => intParameter.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		/// <summary>
		/// Root plans are those whose TestContainerID is NULL, meaning they are not assigned to any
		/// test container.
		/// </summary>
		public TestPlanCollection GetAllRootTestPlans()
		{
			return new TestPlanCollection(
				LoadArrayFromTable<TestPlan>(
					Project.DataQuerier.ExecuteTable(
					@"SELECT *
							FROM [TestPlans]
							WHERE [TestContainerID] IS NULL", Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestPlans"))));
		}
		public TestPlanCollection GetAllRootTestPlansAC(User user)
		{
			Project project = Project;
			var ret = new TestPlanCollection();
			// A root plan is kept if the user holds any permission on it, checked deeply through
			// its children, or has the ProjectManager role; the role check runs again for each
			// plan whose permission check fails.
			foreach (TestPlan testPlan in GetAllRootTestPlans())
				if (project.ObjectPermissionManager.HasUserPermissionOnObject(user, testPlan, AllowedObjectPermissions.Any, ChildCheckMode.Deep) ||
					UserManager.UserHasRole(user, UserRole.ProjectManager))
					ret.Add(testPlan);
			return ret;
		}
		/// <summary>
		/// Returns every row of the table, root and contained plans alike, as one flat collection.
		/// </summary>
		public TestPlanCollection GetAllTestPlansDeepFlat()
		{
			return new TestPlanCollection(
				 LoadArrayFromTable<TestPlan>(
				  Project.DataQuerier.ExecuteTable(
				  @"SELECT *
							FROM [TestPlans]", Project.DataQuerier.CreateParameterCollection(), new DataCacheInformation("TestPlans"))));
		}
		/// <summary>
		/// Matches only plans whose TestContainerID equals the parent's ID, so plans inside nested
		/// containers are not returned.
		/// </summary>
		public TestPlanCollection GetChildTestPlans(TestContainer parent)
		{
			const string SQL = @"SELECT *
							FROM [TestPlans]
							WHERE [TestContainerID]=@ID";

			var dataCache = new DataCacheInformation("TestPlans");
			return new TestPlanCollection(LoadArrayFromTable<TestPlan>(
				Project.DataQuerier.ExecuteTable(SQL, Project.DataQuerier.CreateParameterCollection(
				Project.DataQuerier.CreateParameter("@ID", parent.ID)), dataCache)));
		}


		/// <summary>
		/// Walks up the hierarchy while the current description is empty HTML and the project
		/// allows inheritance. For example, a plan with an empty description under a parent whose
		/// description is "Setup" returns "Setup". With inheritance off, the item's own description
		/// is returned, even if it is empty.
		/// </summary>
		public string GetEffectiveInheritedDescription(IDescriptionAware descriptionAware, bool expandImagePaths)
		{
			if (descriptionAware == null)
				return null;

			if (SybeNixHtmlHelper.IsHtmlEmpty(descriptionAware.GetDescription(expandImagePaths)) && Project.Settings.AllowDescriptionInheritance)
			{
				var hierarchyItem = descriptionAware as IHierarchy;
				if (hierarchyItem == null)
					return descriptionAware.GetDescription(expandImagePaths); // No parent to inherit to

				// A parent that is null or not IDescriptionAware becomes null here, and the first
				// check then makes the whole call return null.
				return GetEffectiveInheritedDescription(hierarchyItem.ParentHierarchyItem as IDescriptionAware, expandImagePaths);
			}

			return descriptionAware.GetDescription(expandImagePaths);
		}

		/// <summary>
		/// Mirrors the description lookup for attachments: an item with no attachments defers to
		/// its parent when attachment inheritance is allowed, and a chain that ends without finding
		/// any yields an empty collection, never null.
		/// </summary>
		public AttachmentCollection GetEffectiveInheritedEffectiveInheritedAttachments(ISimpleAttachmentAware attachmentAware)
		{
			if (attachmentAware == null)
				return new AttachmentCollection();

			var attachableItem = attachmentAware as IAttachmentAware;
			if (attachableItem != null)
			{
				AttachmentCollection attachments = attachableItem.Attachments;
				if (attachments.Count <= 0 && Project.Settings.AllowAttachmentInheritance)
				{
					var hierarchyItem = attachmentAware as IHierarchy;
					if (hierarchyItem == null)
						return attachments; // No parent to inherit to

					return GetEffectiveInheritedEffectiveInheritedAttachments(hierarchyItem.ParentHierarchyItem as ISimpleAttachmentAware);
				}

				return attachments;
			}

			// Items that are only ISimpleAttachmentAware skip straight to their parent without
			// checking AllowAttachmentInheritance.
			var attachableHierarchyItem = attachmentAware as IHierarchy;
			if (attachableHierarchyItem == null)
				return new AttachmentCollection(); // No parent to inherit to

			// we cannot have attachments, but we can have hierarchy items whose parent has input attachments
			return GetEffectiveInheritedEffectiveInheritedAttachments(attachableHierarchyItem.ParentHierarchyItem as ISimpleAttachmentAware);
		}


		#endregion Methods 
	} // END OF TestPlanManager
}
