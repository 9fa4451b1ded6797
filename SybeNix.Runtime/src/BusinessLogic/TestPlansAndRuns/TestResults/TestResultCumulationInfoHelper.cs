/*
 * Helpers that create, copy and test cumulation info objects; none of them changes an info passed
 * in.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults {
  public static class TestResultCumulationInfoHelper {
    public static TestResultCumulationInfo CopySet(TestResultCumulationInfo info, TestResult set) {
      if (info == null) {
        // With no info to copy, the result itself is returned, turned into an info through its
        // conversion.
        return set;
      }
      TestResultCumulationInfo c = info.Clone();
      c.TestResult = set;
      return c;
    }

    public static bool IsNullOrEmpty(this TestResultCumulationInfo o) {
      return o == null || DBObjectBase.IsNullOrEmpty(o.TestResult);
    }

    public static TestResultCumulationInfo Create(TestResult testResult, params SimpleTestResultCumulationInfo[] ris) {
      var tr = new TestResultCumulationInfo {
        TestResult = testResult
      };
      if (ris != null) {
        // The items are copied into a new list. With no extra arguments, ris is an empty array and
        // the list is empty, so only an explicit null leaves RelatedResultItems unset.
        tr.RelatedResultItems = new List<SimpleTestResultCumulationInfo>(ris);
      }
      return tr;
    }
  }
}
