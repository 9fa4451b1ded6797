/*
 * Folds a sequence of test-result-aware items into one cumulated result. It starts from
 * TestResult.Null and merges each item's cumulated result, fetched with the given user state, in
 * turn under the pairwise merge rules.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults {
  public static class TestResultCumulationController {
    public static TestResultCumulationInfo Cumulate(this IEnumerable<ITestResultAware> testResultAwares, Project project, object userState = null) {
      var testResult = new TestResultCumulationInfo { TestResult = TestResult.Null };
      foreach (var testResultAware in testResultAwares) {
        testResult = TestResultMergeController.MergeTestResults(project, testResult, testResultAware.GetCumulatedTestResult(userState), testResultAware.IsRelevantForParent);
      }
      // With no items, or only items not relevant for the parent, the Null seed is what reaches
      // this final check.
      return TestResultController.CheckTransformNullEmpty(testResult);
    }
	}
}
