/*
 * Copies test runs and builds planned test units and cases for a test run or plan from a tree of
 * library test units and cases. CloneTestRun resolves or creates the target environment and
 * delegates to DeepClone, which copies the run row and hands each root planned test unit to
 * PlannedTestUnitCloneController. FillTestRunWithTestUnitsAndTestCases walks the top level of the
 * tree and recurses through DoFillWithTestUnitsAndTestCases. That method stores each unit before
 * its children so they can reference it, and deletes units and cases that end up empty.
 * IncludesPlannedTestCase turns a clone mode into a per-case filter.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public static class TestRunCloneController
{
	/// <summary>
	/// The clone stays in the source's project and test plan; only the environment can change.
	/// newEnvironment is looked up by name within that plan. When nothing matches, a new
	/// environment is created, attached to the plan, filled from the predefined entry of that name
	/// and stored before cloning, so the clone can point to a persisted environment.
	/// </summary>
	public static TestRun CloneTestRun(TestRun testRunToClone,
		TestRunCloneMode cloneMode,
		string? newTitle,
		string? newEnvironment,
		TestRunState newState,
		User user)
	{
		if (testRunToClone is null)
			throw new ArgumentNullException(nameof(testRunToClone));

		Project? project = testRunToClone.Project;
		TestPlan? destinationTestPlan = testRunToClone.TestPlan;
		TestEnvironment destinationTestEnvironment = project.TestEnvironmentManager.GetTestEnvironmentByName(destinationTestPlan, newEnvironment);
		if (DBObjectBase.IsNullOrEmpty(destinationTestEnvironment))
		{
			destinationTestEnvironment = project.TestEnvironmentManager.CreateNewTestEnvironment();
			destinationTestEnvironment.TestPlan = destinationTestPlan;
			project.TestEnvironmentManager.FillFromPredefined(destinationTestEnvironment, newEnvironment);
			destinationTestEnvironment.Store();
		}

		// Result items are not copied to the clone, but bug tracker items are.
		TestRun clonedTestRun = DeepClone(testRunToClone,
			project,
			destinationTestPlan,
			destinationTestEnvironment,
			new TestRunCopyOptions
			{
				CopyTestCaseResultItems = false,
				CopyBugTrackerItems = true,
				CloneMode = cloneMode
			},
			user);
		// Title and state are set after DeepClone because its CopyFrom brings over the source's
		// values. A second Store persists them, and a null newTitle is assigned as is.
		clonedTestRun.Title = newTitle;
		clonedTestRun.State = newState;
		clonedTestRun.Store();

		return clonedTestRun;
	}

	/// <summary>
	/// The new run is created through the source run's own project manager, while
	/// destinationProject is only passed on to the unit cloning.
	/// </summary>
	public static TestRun DeepClone(TestRun testRunToClone,
		Project destinationProject,
		TestPlan newTestPlanParent,
		TestEnvironment newTestEnvironmentParent,
		TestRunCopyOptions copyOptions,
		User user)
	{
		TestRun newTestRun = testRunToClone.OwningManager.Project.TestRunManager.CreateNewTestRun();
		newTestRun.CopyFrom(testRunToClone, AttributeMaterialization.Leave);
		// Without ResetID, the following Store would write over the source run instead of creating
		// a new one.
		newTestRun.ResetID();
		newTestRun.TestPlan = newTestPlanParent;
		newTestRun.TestEnvironment = newTestEnvironmentParent;
		// The last performed variant belongs to the source run, so the clone starts without one.
		newTestRun.LastPerformedPlannedTestCaseVariant = null;
		// The run is stored before any units are cloned so they can reference it.
		newTestRun.Store();

		// With CloneNothing the result is a stored run with no planned units. Other modes reach
		// the unit cloning through PlannedTestUnitCopyOptions built from the whole option set.
		if (copyOptions.CloneMode != TestRunCloneMode.CloneNothing)
		{
			List<PlannedTestUnit> plannedTestUnitsToClone = testRunToClone.GetRootPlannedTestUnits();
			foreach (PlannedTestUnit plannedTestUnitToClone in plannedTestUnitsToClone)
			{
				PlannedTestUnit? clonedPlannedTestUnit = PlannedTestUnitCloneController.DeepClone(plannedTestUnitToClone,
					destinationProject,
					newTestPlanParent,
					newTestRun,
					new PlannedTestUnitCopyOptions(copyOptions),
					null,
					user);
				// A cloned unit that came back without children is deleted, so the new run holds
				// no empty units. A null result is skipped.
				if (clonedPlannedTestUnit is not null && clonedPlannedTestUnit.HasChildren == false)
				{
					LogCentral.Current.Info("[TestRunCloneController.DeepClone] Planned test unit with ID '{0}' has no children. Deleting again. Source test unit was ID '{1}'.", clonedPlannedTestUnit.ID, plannedTestUnitToClone.ID);
					clonedPlannedTestUnit.Delete();
				}
			}
		}

		return newTestRun;
	}

	/// <summary>
	/// Turns one tree node into a stored planned unit or case under parent and recurses into unit
	/// nodes. The two ref flags are only ever set to true, so after the whole walk they tell
	/// whether anything anywhere was deleted or copied. It returns null for a case that got no
	/// variants or for a node holding neither kind.
	/// </summary>
	internal static DBObjectBase? DoFillWithTestUnitsAndTestCases(TestPlan testPlan,
		TestRun? testRun,
		PlannedTestUnit? parent,
		INode<TestUnitOrCaseOrVariantHolder> node,
		TestCaseVariantValueCollectionCollection? testCaseVariantValues,
		ref bool someEmptyWereDeleted,
		ref bool someWereCopied,
		DBObjectStoreOptions? storeOptions = null)
	{
		Project? project = testPlan.OwningManager.Project;

		if (node.Data.TestUnit is not null)
		{
			TestUnit? testUnit = node.Data.TestUnit;
			PlannedTestUnit plannedTestUnit = project.TestRunManager.CreateNewPlannedTestUnit();
			PlannedTestUnitCloneController.CopyFromTestUnitToPlannedTestUnit(plannedTestUnit, testUnit);
			plannedTestUnit.ResetID();
			plannedTestUnit.ResetUniqueID();
			plannedTestUnit.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(PlannedTestUnit));
			plannedTestUnit.TestRun = testRun;
			plannedTestUnit.TestPlan = testPlan;
			plannedTestUnit.Parent = parent;
			// The position from GetOrderPositionForNewItem is overwritten here. Root units go
			// after the highest root position of the run, or of the plan template when testRun is
			// null or empty, and child units go after the parent's highest child unit. For
			// example, a highest root position of 4 gives the new unit 5.
			if (DBObjectBase.IsNullOrEmpty(parent))
			{
				if (DBObjectBase.IsNullOrEmpty(testRun))
					plannedTestUnit.OrderPosition = testPlan.TemplateHighestRootPlannedTestSuitOrderPosition + 1;
				else
					plannedTestUnit.OrderPosition = testRun.GetHighestRootPlannedTestSuitOrderPosition() + 1;
			}
			else
				plannedTestUnit.OrderPosition = parent.HighestChildPlannedTestSuitOrderPosition + 1;

			// The unit is stored before recursing so child nodes can use it as their parent.
			plannedTestUnit.Store(storeOptions);

			foreach (INode<TestUnitOrCaseOrVariantHolder>? childNode in node.DirectChildren.Nodes)
			{
				DoFillWithTestUnitsAndTestCases(testPlan,
					testRun,
					plannedTestUnit,
					childNode,
					testCaseVariantValues,
					ref someEmptyWereDeleted,
					ref someWereCopied,
					storeOptions);
			}

			// The count is checked after recursion, so emptiness cascades: a unit whose only child
			// unit was deleted is deleted in turn.
			if (plannedTestUnit.ChildItems.Count <= 0)
			{
				LogCentral.Current.Info("[TestRunCloneController.DoFillWithTestUnitsAndTestCases] Planned test unit with ID '{0}' has no children. Deleting again. Source test unit was ID '{1}'.", plannedTestUnit.ID, node.Data.Value.ID);
				plannedTestUnit.Delete();
				someEmptyWereDeleted = true;
			}
			else
				someWereCopied = true;

			// The unit is returned even when it was just deleted.
			return plannedTestUnit;
		}
		else if (node.Data.TestCase is not null)
		{
			// Case nodes need a parent unit, so a case at the top level of the tree throws.
			if (parent is null)
				throw new ArgumentNullException(nameof(parent));

			TestCase? testCase = node.Data.TestCase;
			PlannedTestCase plannedTestCase = project.TestRunManager.CreateNewPlannedTestCase();
			plannedTestCase.CopyFrom(testCase);
			plannedTestCase.ResetID();
			plannedTestCase.ResetUniqueID();
			plannedTestCase.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(PlannedTestCase));
			plannedTestCase.TestRun = testRun;
			plannedTestCase.TestPlan = testPlan;
			plannedTestCase.PlannedTestUnit = parent;
			plannedTestCase.OrderPosition = parent.HighestChildPlannedTestCaseOrderPosition + 1;

			// The case is stored first because attachments, permissions, attributes and variants
			// are attached to it.
			plannedTestCase.Store(storeOptions);

			AttachmentCloneController.CopyAttachmentsFrom(plannedTestCase, project, testCase);
			PermissionCloneController.CopyPermissionsFrom(plannedTestCase, project, testCase);
			AttributeCloneController.CopyAttributesFrom(plannedTestCase, project, testCase);

			// Variants are copied from the library case using testCaseVariantValues. When none
			// result, the case is deleted and the chain link below is skipped.
			int copiedVariants = PlannedTestCaseFromLibraryCloneController.CopyVariantsFromTestCaseToPlannedTestCase(plannedTestCase, project, testCase, testCaseVariantValues, AttributeMaterialization.Expand);
			if (copiedVariants <= 0)
			{
				LogCentral.Current.Info("[TestRunCloneController.DoFillWithTestUnitsAndTestCases] Planned test case would have resulted in having zero variants. Deleting again. Source test case was ID '{0}'.", testCase.ID);
				plannedTestCase.Delete();
				someEmptyWereDeleted = true;
				return null;
			}

			someWereCopied = true;

			new ChainingManager(project).LinkChainElementToOtherChainElement(plannedTestCase, testCase, storeOptions);

			return plannedTestCase;
		}

		return null;
	}

	public static FillTestRunWithTestUnitsAndTestCasesResult FillTestRunWithTestUnitsAndTestCases(TestRun testRun,
		ITree<TestUnitOrCaseOrVariantHolder> items,
		TestCaseVariantValueCollectionCollection? testCaseVariantValues)
	{
		FillTestRunWithTestUnitsAndTestCasesResult result = new();
		bool everythingEmpty = false;
		bool hasCopied = false;
		int count = 0;
		foreach (INode<TestUnitOrCaseOrVariantHolder>? childItem in items.DirectChildren.Nodes)
		{
			// everythingEmpty becomes true as soon as any node anywhere was deleted as empty.
			DBObjectBase? copiedObject = DoFillWithTestUnitsAndTestCases(testRun.TestPlan,
				testRun,
				null,
				childItem,
				testCaseVariantValues,
				ref everythingEmpty,
				ref hasCopied);
			// Only the first top-level node's result becomes RootItem, even when it is null or was
			// deleted.
			if (count == 0)
				result.RootItem = copiedObject;

			++count;
		}

		result.SomeEmptyWereDeleted = everythingEmpty;
		result.SomeWereCopied = hasCopied;
		return result;
	}

	/// <summary>
	/// CloneNothing and any unlisted mode give false.
	/// </summary>
	public static bool IncludesPlannedTestCase(PlannedTestCase item,
		TestRunCloneMode cloneMode)
	{
		switch (cloneMode)
		{
			case TestRunCloneMode.CloneAllTestCases:
				return true;
			case TestRunCloneMode.CloneOnlyFailedTestCases:
				return TestContainerCloneController.DidPlannedTestCaseRecentlyFail(item);
			case TestRunCloneMode.CloneOnlyTestCasesWithBugTrackerFeedback:
				return TestContainerCloneController.HasBugTrackerFeedback(item);
		}

		return false;
	}
}
