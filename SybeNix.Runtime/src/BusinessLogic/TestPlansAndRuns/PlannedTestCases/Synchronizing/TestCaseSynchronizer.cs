using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing;

/// <summary>
/// Brings planned test cases up to date with their library test cases: the template cases of a plan, the
/// copies in its test runs, or both. Run copies with a frozen library definition keep their snapshot and are counted.
/// </summary>
public class TestCaseSynchronizer : BusinessLogicControllerBase
{
    public TestCaseSynchronizer(Project project)
        : base(project)
    {
    }

    public int SkippedFrozenRunCount { get; private set; }

    public static string FrozenRunSkipMessage(int count) =>
        string.Format(System.Globalization.CultureInfo.CurrentCulture,
            "{0} test run case(s) with a frozen library definition kept their snapshot.", count);

    /// <summary>
    /// Cancellation is checked before each planned test case and before each associated test run case, so a
    /// cancel may leave the list only partly synchronized.
    /// </summary>
    public void Synchronize(TestPlan testPlan, PlannedTestCaseCollection plannedTestCases, TestCaseSynchronizeKind kind, IAsynchronousCancel asynchronousCancel)
    {
        foreach (PlannedTestCase item in plannedTestCases)
        {
            if (asynchronousCancel.WantCancel)
            {
                return;
            }

            if (kind is TestCaseSynchronizeKind.All or TestCaseSynchronizeKind.OnlyTemplate)
            {
                item.SynchronizeFromOriginalTestCase();
            }

            if (kind is TestCaseSynchronizeKind.All or TestCaseSynchronizeKind.OnlyTestRuns)
            {
                foreach (PlannedTestCase runCase in item.TemplateAllAssociatedTestRunPlannedTestCases)
                {
                    if (asynchronousCancel.WantCancel)
                    {
                        return;
                    }
                    synchronizeRunCase(runCase);
                }
            }
        }
    }

    /// <summary>
    /// Synchronizes the given cases as they are, template and run cases alike.
    /// </summary>
    public void SynchronizePreparedTargets(PlannedTestCaseCollection targets, IAsynchronousCancel asynchronousCancel)
    {
        foreach (PlannedTestCase target in targets)
        {
            if (asynchronousCancel.WantCancel)
            {
                return;
            }
            synchronizeRunCase(target);
        }
    }

    /// <summary>
    /// Synchronizes the targets in one transaction: nothing is stored unless all succeed. The check runs first,
    /// inside the transaction, and aborts the whole update by throwing.
    /// </summary>
    public void SynchronizePreparedTargetsAtomically(PlannedTestCaseCollection targets, IAsynchronousCancel asynchronousCancel, Action check)
    {
        using var transaction = new Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction(Project);
        check();
        SynchronizePreparedTargets(targets, asynchronousCancel);
        transaction.Commit();
    }

    private void synchronizeRunCase(PlannedTestCase runCase)
    {
        if (runCase.HasFrozenLibraryDefinition)
        {
            SkippedFrozenRunCount++;
            return;
        }
        runCase.SynchronizeFromOriginalTestCase();
    }
}
