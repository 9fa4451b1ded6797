/*
 * Recomputes a project's derived data by running a fixed series of stages over its entities, or
 * runs only the bug tracker status refresh. Both public entry points hold an
 * InternalProjectRecalculationDisabler for the whole run. Most stages fetch a flat collection from
 * one of the project's managers and visit each item, checking for cancellation and reporting
 * throttled progress. Planned test cases, units, variants, result items and runs whose test run
 * has a non-null VendorImportSource are skipped in the stages that touch them. A failed bug
 * tracker refresh only throws during scheduled maintenance.
 */
using System;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using VelbeLio;
using SybeNix.Runtime.Code.ThreadPooling;
using PlannedTestCases = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using PlannedTestUnits = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using TestCases = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using TestContainers = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using TestEnvironments = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using TestPlans = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using TestRuns = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using TestUnits = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects;

/// <summary>
/// Handles the recalculation of all derived data inside a project.
/// </summary>
public sealed class ProjectRecalculator
{
	private Project _project;
	private BugTracker.BugTrackerModuleBase _bugTrackerModule;
	/// <summary>
	/// Proxy factory handed unchanged to the bug tracker status refresh in stage 9.
	/// </summary>
	private Func<System.Net.IWebProxy> _proxy;
	/// <summary>
	/// Wrapper action handed unchanged to the bug tracker status refresh, together with the proxy
	/// factory.
	/// </summary>
	private Action<Action> _doProxyProtect;
	/// <summary>
	/// Passed to every order-position and heading-number call in stages 6 and 7.
	/// </summary>
	private AsynchronousMode _asynchronousMode;
	/// <summary>
	/// Checked through CancelHelper.CheckThrowCancel at the start of several stages and before
	/// every item in each loop, so a run can stop between items.
	/// </summary>
	private Cancelable _cancelable;
	/// <summary>
	/// May be null; notifyProgress then reports nothing.
	/// </summary>
	private Action<string> _progressNotifyAction;

	/// <summary>
	/// A refresh with errors is only fatal when the project context is in scheduled maintenance. In
	/// interactive use, an ErrorCount above zero is tolerated and the run continues. The exception
	/// message comes from the "ScheduledBugTrackerSyncFailed" resource.
	/// </summary>
	private static void ValidateScheduledBugTrackerStatus(Project project, BugTracker.BugTrackerRefreshAllResult status)
	{
		if (project.Context.IsScheduledMaintenance && status.ErrorCount > 0)
		{
			throw new InvalidOperationException(SybeNix.Runtime.Properties.Resources.ResourceManager!.GetString("ScheduledBugTrackerSyncFailed")!);
		}
	}

	/// <summary>
	/// Creates a new project recalculator object.
	/// </summary>
	public ProjectRecalculator(Project project, BugTracker.BugTrackerModuleBase bugTrackerModule, Func<System.Net.IWebProxy> proxy, Action<Action> doProxyProtect, AsynchronousMode asynchronousMode, Cancelable cancelable, Action<string> progressNotifyAction)
	{
		// Arguments are stored as given, with no checks. A null progress action is allowed because
		// notifyProgress invokes it with ?.
		this._project = project;
		this._bugTrackerModule = bugTrackerModule;
		this._proxy = proxy;
		this._doProxyProtect = doProxyProtect;
		this._asynchronousMode = asynchronousMode;
		this._cancelable = cancelable;
		this._progressNotifyAction = progressNotifyAction;
	}

	/// <summary>
	/// Recalculates all calculated values in the project.
	/// </summary>
	public void RecalculateCalculatedValues()
	{
		using InternalProjectRecalculationDisabler spd = new(_project);
		// The using declaration keeps the disabler alive until this method returns, including when
		// a stage throws, so it covers all eleven stages.
		doRecalculate();
	}

	/// <summary>
	/// Synchronizes only the bug tracker status values.
	/// </summary>
	public void SyncBugTrackerStatus()
	{
		using InternalProjectRecalculationDisabler spd = new(_project);
		// Runs stage 9 on its own; the progress text still says "Stage 9 of 11" even though no
		// other stage runs.
		doRefreshBugTrackerStatus();
	}

	/// <summary>
	/// Stages run strictly in this sequence, and the progress strings number them 1 to 11 in this
	/// call order. Inserting, removing or reordering a stage means renumbering those message
	/// strings as well.
	/// </summary>
	private void doRecalculate()
	{
		this.doFixErrorsBefore();
		this.doRecalculatePlannedVariantValueIDs();
		this.doRecalculateVariantValueIDs();
		this.doRecalculateChainedItems();
		this.doRecalculateHierachyIDs();
		this.doRecalculateHierachyOrderPositions();
		this.doRecalculateHeadingNumbers();
		this.doClearCachedCumulatedTestResult();
		this.doRefreshBugTrackerStatus();
		this.doRecalculateDiscreteParentIds();
		this.doFixErrors();
	}

	private void notifyProgress(string msg)
	{
		_progressNotifyAction?.Invoke(msg);
	}

	/// <summary>
	/// Throttled per-item progress: a message goes out only when index + 1 is a multiple of 10. The
	/// percentage uses index rather than index + 1 and truncates. Example: index 9 of count 50
	/// gives "Record 10 of 50 (18%)", and index 49 gives 98%, so 100% is never shown. Collections
	/// with fewer than 10 items produce no per-item messages. The count is never zero here because
	/// the loops only call this with an item in hand.
	/// </summary>
	private void notifyProgress(string msg, int index, int count)
	{
		if ((index + 1) % 10 == 0)
		{
			var percent = (int)((double)index / (double)count * 100.0);
			// A null msg formats as an empty string through the ?. on Trim.
			var progressMessage = string.Format("{0} Record {1} of {2} ({3}%).", msg?.Trim(), index + 1, count, percent);
			this.notifyProgress(progressMessage);
		}
	}

	/// <summary>
	/// Stage 1 repairs quick references before anything else is recalculated. It tells the repair
	/// whether the TestRuns table has the VendorImportSource column.
	/// </summary>
	private void doFixErrorsBefore()
	{
		this.notifyProgress("[Stage 1 of 11] Correcting errors and issues.");
		CancelHelper.CheckThrowCancel(this._cancelable);

		Upgrading.ProjectUpgradeConverter.RepairInvalidQuickReferences(this._project, this.HasVendorRunOrigin());
	}

	/// <summary>
	/// Stage 2: planned test case variants from the run manager. Each one gets fresh variant value
	/// IDs and is then stored.
	/// </summary>
	private void doRecalculatePlannedVariantValueIDs()
	{
		this.notifyProgress("[Stage 2 of 11] Recalculating planned variant value IDs.");

		bool useVariants = this._project.Settings.UseTestVariants;

		PlannedTestCases.PlannedTestCaseVariantCollection all = this._project.TestRunManager.GetAllPlannedTestCaseVariants();

		int index = 0;
		foreach (PlannedTestCases.PlannedTestCaseVariant i in all)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			// Passing index++ as an argument hands over the current value before incrementing, so
			// this matches loops that increment at the end. The index also advances for items
			// skipped below, so progress counts every item in the collection.
			this.notifyProgress("[Stage 2 of 11] Recalculating planned variant value IDs.", index++, all.Count);

			// The ?. chain yields null when the planned test case or its run is missing, so such
			// variants are processed just like ones without a vendor import source.
			if (i.PlannedTestCase?.TestRun?.VendorImportSource == null)
			{
				i.RecalculateVariantValueIDs();
				// With test variants switched off, a planned variant becomes primary only if it
				// has no execution data row. Variants that do have one keep their existing
				// IsPrimary value.
				if (!useVariants && !i.HasExecutionDataRow)
				{
					i.IsPrimary = true;
				}
				i.Store(null!);
			}
		}
	}

	/// <summary>
	/// Stage 3: every test case variant gets new variant value IDs and is stored. There is no
	/// vendor import filter here because these items are not tied to runs.
	/// </summary>
	private void doRecalculateVariantValueIDs()
	{
		this.notifyProgress("[Stage 3 of 11] Recalculating variant value IDs.");

		bool useVariants = this._project.Settings.UseTestVariants;

		TestCases.TestCaseVariantCollection all = this._project.TestCaseManager.GetAllTestCaseVariants();


		int index = 0;
		foreach (TestCases.TestCaseVariant i in all)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 3 of 11] Recalculating variant value IDs.", index, all.Count);

			i.RecalculateVariantValueIDs();
			// Unlike stage 2, disabling test variants forces every test case variant to primary,
			// with no execution data condition.
			if (!useVariants)
			{
				i.IsPrimary = true;
			}
			i.Store(null!);
			index++;
		}
	}

	/// <summary>
	/// Stage 4 recalculates chain items for every test case in the flattened test case hierarchy.
	/// </summary>
	private void doRecalculateChainedItems()
	{
		this.notifyProgress("[Stage 4 of 11] Recalculating chained items.");

		TestCases.TestCaseCollection all = this._project.TestCaseManager.GetAllTestCasesDeepFlat();

		int index = 0;
		foreach (TestCases.TestCase tc in all)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 4 of 11] Recalculating chained items.", index, all.Count);

			// A new ChainingRecalculator is built for each test case, from the same project and
			// bug tracker module.
			var recalculator = new Chaining.ChainingRecalculator(this._project, this._bugTrackerModule);
			recalculator.RecalculateChainItems(tc);
			index++;
		}
	}

	/// <summary>
	/// Stage 8 clears the whole persistent cache in one call. There is no per-item loop and no
	/// cancellation check in this stage.
	/// </summary>
	private void doClearCachedCumulatedTestResult()
	{
		this.notifyProgress("[Stage 8 of 11] Clearing cached cumulated test results.");

		var manager = this._project.PersistentCacheManager;
		manager.ClearAll();
	}

	/// <summary>
	/// Stage 9: pulls current status values from the bug tracker for the project's items. Messages
	/// from the refresh go to the Info level of LogCentral.Current, not to the progress callback.
	/// </summary>
	private void doRefreshBugTrackerStatus()
	{
		this.notifyProgress("[Stage 9 of 11] Refreshing bug tracker item status values from bug tracker.");
		CancelHelper.CheckThrowCancel(this._cancelable);

		var controller = new BugTracker.BugTrackerStatusController(this._project);
		var status = controller.RefreshAllStatusFromBugTracker(this._bugTrackerModule, this._proxy, this._doProxyProtect, this._cancelable, message => LogCentral.Current!.Info(message));
		// Validation runs after the refresh returns, so a scheduled run only fails once the
		// refresh has finished.
		ProjectRecalculator.ValidateScheduledBugTrackerStatus(this._project, status);
	}

	/// <summary>
	/// Stage 10 is a single SQL update. It sets every RunnableTestCases row's TestPlanID to the
	/// TestPlanID of its RunnableTestSuits row. A row with no matching suite gets NULL, because a
	/// scalar subquery with no rows yields NULL.
	/// </summary>
	private void doRecalculateDiscreteParentIds()
	{
		this.notifyProgress("[Stage 10 of 11] Recalculating discrete parent IDs.");
		CancelHelper.CheckThrowCancel(this._cancelable);

		// The filter mentions TestRuns.VendorImportSource, so it is only added when the column
		// exists. Referencing a missing column would make the whole statement fail. Without the
		// column, the WHERE clause is empty and all rows are updated.
		var whereClause = this.HasVendorRunOrigin()
			? @"WHERE NOT EXISTS (
    SELECT 1 FROM [TestRuns]
    WHERE [TestRuns].[ID] = [RunnableTestCases].[TestRunID] AND [TestRuns].[VendorImportSource] IS NOT NULL
)"
			: "";

		this._project.DataQuerier.ExecuteNonQuery(@"UPDATE [RunnableTestCases] SET [TestPlanID] = 
            (
                SELECT TOP 1 [RunnableTestSuits].[TestPlanID] 
                FROM [RunnableTestSuits] 
                WHERE [RunnableTestSuits].[ID] = [RunnableTestCases].[RunnableTestSuitID]
            ) " + whereClause, this._project.DataQuerier.CreateParameterCollection(), new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("RunnableTestCases"));
	}

	/// <summary>
	/// Checks the database schema for the column on every call. It is used by stage 1 and stage 10,
	/// so the schema is queried once in each.
	/// </summary>
	private bool HasVendorRunOrigin()
	{
		return this._project.DataQuerier.ContainsTableColumn("[TestRuns]", "[VendorImportSource]");
	}

	/// <summary>
	/// Stage 11 only reports progress and checks for cancellation. No repair work happens in this
	/// method.
	/// </summary>
	private void doFixErrors()
	{
		this.notifyProgress("[Stage 11 of 11] Correcting errors and issues.");
		CancelHelper.CheckThrowCancel(this._cancelable);
	}

	/// <summary>
	/// Stage 5 recalculates parent hierarchy IDs in eleven parts, in this order: test plans,
	/// containers, environments, planned test cases, planned test units, test runs, planned test
	/// case variants, planned result items, test units, test cases and test case variants. Parts 4
	/// to 8 skip items whose run has a vendor import source.
	/// </summary>
	private void doRecalculateHierachyIDs()
	{
		this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs.");

		TestPlans.TestPlanCollection allEntityTestPlans = this._project.TestPlanManager.GetAllTestPlansDeepFlat();
		int index = 0;
		foreach (TestPlans.TestPlan i in allEntityTestPlans)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 1 of 11.", index, allEntityTestPlans.Count);
			i.RecalculateParentHierarchyIDs();
			index++;
		}

		TestContainers.TestContainerCollection allTestContainers = this._project.TestContainerManager.GetAllTestContainersDeepFlat();
		index = 0;
		foreach (TestContainers.TestContainer i in allTestContainers)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 2 of 11.", index, allTestContainers.Count);
			i.RecalculateParentHierarchyIDs();
			index++;
		}

		TestEnvironments.TestEnvironmentCollection allEntityTestEnvironments = this._project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat();
		index = 0;
		foreach (TestEnvironments.TestEnvironment i in allEntityTestEnvironments)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 3 of 11.", index, allEntityTestEnvironments.Count);
			i.RecalculateParentHierarchyIDs();
			index++;
		}

		PlannedTestCases.PlannedTestCaseCollection allEntityPlannedTestCases = this._project.TestRunManager.GetAllPlannedTestCasesDeepFlat();
		index = 0;
		foreach (PlannedTestCases.PlannedTestCase i in allEntityPlannedTestCases)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 4 of 11.", index++, allEntityPlannedTestCases.Count);
			// A planned test case with no run reads as null here and is therefore processed.
			if (i.TestRun?.VendorImportSource == null)
			{
				i.RecalculateParentHierarchyIDs();
			}
		}

		PlannedTestUnits.PlannedTestUnitCollection allEntityPlannedTestUnits = this._project.TestRunManager.GetAllPlannedTestUnitsDeepFlat();
		index = 0;
		foreach (PlannedTestUnits.PlannedTestUnit i in allEntityPlannedTestUnits)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 5 of 11.", index++, allEntityPlannedTestUnits.Count);
			if (i.TestRun?.VendorImportSource == null)
			{
				i.RecalculateParentHierarchyIDs();
			}
		}

		TestRuns.TestRunCollection allEntityTestRuns = this._project.TestRunManager.GetAllTestRunsDeepFlat();
		index = 0;
		foreach (TestRuns.TestRun i in allEntityTestRuns)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 6 of 11.", index++, allEntityTestRuns.Count);
			// Runs are checked directly rather than through a parent chain, so only runs with a
			// null VendorImportSource are recalculated.
			if (i.VendorImportSource == null)
			{
				i.RecalculateParentHierarchyIDs();
			}
		}

		// These planned variants come from the test case manager's deep-flat getter, not from the
		// run manager's getter used in stage 2.
		PlannedTestCases.PlannedTestCaseVariantCollection allEntityPlannedTestCaseVariants = this._project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat();
		index = 0;
		foreach (PlannedTestCases.PlannedTestCaseVariant i in allEntityPlannedTestCaseVariants)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 7 of 11.", index++, allEntityPlannedTestCaseVariants.Count);
			if (i.PlannedTestCase?.TestRun?.VendorImportSource == null)
			{
				i.RecalculateParentHierarchyIDs();
			}
		}

		PlannedTestCases.PlannedTestCaseResultItemCollection allEntityPlannedTestCaseResultItems = this._project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat();
		index = 0;
		foreach (PlannedTestCases.PlannedTestCaseResultItem i in allEntityPlannedTestCaseResultItems)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 8 of 11.", index++, allEntityPlannedTestCaseResultItems.Count);
			if (i.PlannedTestCase?.TestRun?.VendorImportSource == null)
			{
				i.RecalculateParentHierarchyIDs();
			}
		}

		TestUnits.TestUnitCollection allTestUnits = this._project.TestUnitManager.GetAllTestUnits();
		index = 0;
		foreach (TestUnits.TestUnit i in allTestUnits)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 9 of 11.", index, allTestUnits.Count);
			i.RecalculateParentHierarchyIDs();
			index++;
		}

		TestCases.TestCaseCollection allTestCases = this._project.TestCaseManager.GetAllTestCasesDeepFlat();
		index = 0;
		foreach (TestCases.TestCase i in allTestCases)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 10 of 11.", index, allTestCases.Count);
			i.RecalculateParentHierarchyIDs();
			index++;
		}

		TestCases.TestCaseVariantCollection allTestVariants = this._project.TestCaseManager.GetAllTestCaseVariants();
		index = 0;
		foreach (TestCases.TestCaseVariant i in allTestVariants)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 5 of 11] Recalculating hierarchy IDs. Part 11 of 11.", index, allTestVariants.Count);
			i.RecalculateParentHierarchyIDs();
			index++;
		}
	}

	/// <summary>
	/// Stage 6 works in eight parts: planned test cases, planned units, planned variants, test
	/// units, test cases, test variants, requirement chapters and requirement documents. Each item
	/// is processed in the same three steps, all with the configured asynchronous mode. The planned
	/// parts skip items whose run has a vendor import source.
	/// </summary>
	private void doRecalculateHierachyOrderPositions()
	{
		this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions.");

		PlannedTestCases.PlannedTestCaseCollection allEntityPlannedTestCases = this._project.TestRunManager.GetAllPlannedTestCasesDeepFlat();
		int index = 0;
		foreach (PlannedTestCases.PlannedTestCase i in allEntityPlannedTestCases)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 1 of 8.", index++, allEntityPlannedTestCases.Count);
			if (i.TestRun?.VendorImportSource == null)
			{
				// The child positions are normalized first, and both the parent and child
				// positions are recalculated afterwards. Keep these three calls together and in
				// this order in every part.
				OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
				i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
				i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			}
		}

		PlannedTestUnits.PlannedTestUnitCollection allEntityPlannedTestUnits = this._project.TestRunManager.GetAllPlannedTestUnitsDeepFlat();
		index = 0;
		foreach (PlannedTestUnits.PlannedTestUnit i in allEntityPlannedTestUnits)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 2 of 8.", index++, allEntityPlannedTestUnits.Count);
			if (i.TestRun?.VendorImportSource == null)
			{
				OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
				i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
				i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			}
		}

		PlannedTestCases.PlannedTestCaseVariantCollection allEntityPlannedTestVariants = this._project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat();
		index = 0;
		foreach (PlannedTestCases.PlannedTestCaseVariant i in allEntityPlannedTestVariants)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 3 of 8.", index++, allEntityPlannedTestVariants.Count);
			if (i.PlannedTestCase?.TestRun?.VendorImportSource == null)
			{
				OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
				i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
				i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			}
		}

		TestUnits.TestUnitCollection allTestUnits = this._project.TestUnitManager.GetAllTestUnits();
		index = 0;
		foreach (TestUnits.TestUnit i in allTestUnits)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 4 of 8.", index, allTestUnits.Count);
			OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
			i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
			i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			index++;
		}

		TestCases.TestCaseCollection allTestCases = this._project.TestCaseManager.GetAllTestCasesDeepFlat();
		index = 0;
		foreach (TestCases.TestCase i in allTestCases)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 5 of 8.", index, allTestCases.Count);
			OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
			i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
			i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			index++;
		}

		TestCases.TestCaseVariantCollection allTestVariants = this._project.TestCaseManager.GetAllTestCaseVariants();
		index = 0;
		foreach (TestCases.TestCaseVariant i in allTestVariants)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 6 of 8.", index, allTestVariants.Count);
			OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
			i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
			i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			index++;
		}

		// Requirement chapters and documents take part in order positions, unlike in stage 5,
		// which does not visit them.
		Requirements.Models.ReqChapterCollection allReqChapters = this._project.RequirementsManager.GetAllReqChapters();
		index = 0;
		foreach (Requirements.Models.ReqChapter i in allReqChapters)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 7 of 8.", index, allReqChapters.Count);
			OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
			i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
			i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			index++;
		}

		Requirements.Models.ReqDocumentCollection allReqDocs = this._project.RequirementsManager.GetAllReqDocuments();
		index = 0;
		foreach (Requirements.Models.ReqDocument i in allReqDocs)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 6 of 11] Recalculating hierarchy order positions. Part 8 of 8.", index, allReqDocs.Count);
			OrderPositions.OrderPositionHelper.NormalizeChildHierarchyOrderPositions(i, this._asynchronousMode);
			i.RecalculateParentHierarchyOrderPositions(this._asynchronousMode);
			i.RecalculateChildHierarchyOrderPositions(this._asynchronousMode);
			index++;
		}
	}

	/// <summary>
	/// Stage 7 renumbers headings in seven parts: planned test cases, planned units, planned
	/// variants, test units, test cases, test variants and requirement chapters. Requirement
	/// documents are not included. The planned parts skip items whose run has a vendor import
	/// source.
	/// </summary>
	private void doRecalculateHeadingNumbers()
	{
		this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers.");

		PlannedTestCases.PlannedTestCaseCollection allEntityPlannedTestCases = this._project.TestRunManager.GetAllPlannedTestCasesDeepFlat();
		int index = 0;
		foreach (PlannedTestCases.PlannedTestCase i in allEntityPlannedTestCases)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers. Part 1 of 7.", index++, allEntityPlannedTestCases.Count);
			if (i.TestRun?.VendorImportSource == null)
			{
				i.RecalculateHeadingNumbers(this._asynchronousMode);
			}
		}

		PlannedTestUnits.PlannedTestUnitCollection allEntityPlannedTestUnits = this._project.TestRunManager.GetAllPlannedTestUnitsDeepFlat();
		index = 0;
		foreach (PlannedTestUnits.PlannedTestUnit i in allEntityPlannedTestUnits)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers. Part 2 of 7.", index++, allEntityPlannedTestUnits.Count);
			if (i.TestRun?.VendorImportSource == null)
			{
				i.RecalculateHeadingNumbers(this._asynchronousMode);
			}
		}

		PlannedTestCases.PlannedTestCaseVariantCollection allEntityPlannedTestVariants = this._project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat();
		index = 0;
		foreach (PlannedTestCases.PlannedTestCaseVariant i in allEntityPlannedTestVariants)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers. Part 3 of 7.", index++, allEntityPlannedTestVariants.Count);
			// A variant whose planned test case or run is missing reads as null here and is
			// renumbered.
			if (i.PlannedTestCase?.TestRun?.VendorImportSource == null)
			{
				i.RecalculateHeadingNumbers(this._asynchronousMode);
			}
		}

		TestUnits.TestUnitCollection allTestUnits = this._project.TestUnitManager.GetAllTestUnits();
		index = 0;
		foreach (TestUnits.TestUnit i in allTestUnits)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers. Part 4 of 7.", index, allTestUnits.Count);
			i.RecalculateHeadingNumbers(this._asynchronousMode);
			index++;
		}

		TestCases.TestCaseCollection allTestCases = this._project.TestCaseManager.GetAllTestCasesDeepFlat();
		index = 0;
		foreach (TestCases.TestCase i in allTestCases)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers. Part 5 of 7.", index, allTestCases.Count);
			i.RecalculateHeadingNumbers(this._asynchronousMode);
			index++;
		}

		TestCases.TestCaseVariantCollection allTestVariants = this._project.TestCaseManager.GetAllTestCaseVariants();
		index = 0;
		foreach (TestCases.TestCaseVariant i in allTestVariants)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers. Part 6 of 7.", index, allTestVariants.Count);
			i.RecalculateHeadingNumbers(this._asynchronousMode);
			index++;
		}

		// The last part covers requirement chapters only; the requirement documents visited in
		// stage 6 get no heading numbers here.
		Requirements.Models.ReqChapterCollection allReqChapters = this._project.RequirementsManager.GetAllReqChapters();
		index = 0;
		foreach (Requirements.Models.ReqChapter i in allReqChapters)
		{
			CancelHelper.CheckThrowCancel(this._cancelable);
			this.notifyProgress("[Stage 7 of 11] Recalculating heading numbers. Part 7 of 7.", index, allReqChapters.Count);
			i.RecalculateHeadingNumbers(this._asynchronousMode);
			index++;
		}
	}
}
