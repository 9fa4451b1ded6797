/*
 * Adds a planned test case's primary variant to a run's variant collection, or logs a warning and
 * skips the case when that variant is null or empty.
 */
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
  internal static class TestRunPrimaryVariantCollectionHelper
  {
    public static void Add(PlannedTestCaseVariantCollection variants,
      PlannedTestCase plannedTestCase,
      TestRun testRun)
    {
      // A true result means the variant was added and nothing is logged; otherwise the warning
      // names the run, its project and the planned test case.
      if (variants.AddIfNotNullOrEmpty(plannedTestCase.PrimaryVariant))
        return;

      LogCentral.Current.LogWarn(
        $"Skipped planned test case without a primary variant while collecting variants for TestRunID='{testRun.ID}' in project '{testRun.Project.Name}'. PlannedTestCaseID='{plannedTestCase.ID}'.");
    }
  }
}
