/*
 * Combines two test results into one, either as bare results or as cumulation infos that also
 * carry related result items. Both forms use the same precedence. An input not relevant for the
 * parent, or equal to the leading result, leaves the leading result, and the Null result gives way
 * to the other. A failure on either side wins, the leading one first. Any other pair, including
 * Empty with a non-failure, becomes the Partially result, which is generated through the project's
 * test run manager when none exists.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults {
  public static class TestResultMergeController {
    /// <summary>
    /// Example: a non-failure result A and a different non-failure result B give Partially, A with
    /// a failure F gives F, and Empty with F gives F.
    /// </summary>
    internal static TestResult SimpleMergeTestResults(Project project, TestResult leadingResult, TestResult resultToAdd, bool isResultToAddRelevantForParent) {
      if (!isResultToAddRelevantForParent || leadingResult == resultToAdd) {
        return leadingResult;
      } else if (leadingResult == TestResult.Null) {
        return resultToAdd;
      } else if (leadingResult == TestResult.Empty) {
        if (resultToAdd != null && resultToAdd.Mode == TestResultMode.Failure) {
          return resultToAdd;
        } else {
          TestResult partially = TestResult.Partially ?? project.TestRunManager.AutoGeneratePartialResult();
          return partially;
        }
      } else if (leadingResult != null && leadingResult.Mode == TestResultMode.Failure) {
        return leadingResult;
      } else if (resultToAdd != null && resultToAdd.Mode == TestResultMode.Failure) {
        return resultToAdd;
      } else {
        TestResult partially = TestResult.Partially ?? project.TestRunManager.AutoGeneratePartialResult();
        return partially;
      }
    }

    internal static TestResultCumulationInfo MergeTestResults(Project project, TestResultCumulationInfo leadingResult, TestResultCumulationInfo resultToAdd, bool isResultToAddRelevantForParent) {
      // Irrelevant input, two nulls or equal results keep the leading info, which only gains the
      // other's related items. Two nulls yield null.
      if (!isResultToAddRelevantForParent || (leadingResult == null && resultToAdd == null || (leadingResult != null && resultToAdd != null && leadingResult.TestResult == resultToAdd.TestResult))) {
        return addRelated(leadingResult, resultToAdd);
      } else if (leadingResult == null) {
        return resultToAdd;
      } else if (resultToAdd == null) {
        return leadingResult;
      } else if (leadingResult.TestResult == TestResult.Null) {
        // The winning info receives the other's related items, and because addRelated writes into
        // it, the object passed in is itself changed.
        return addRelated(resultToAdd, leadingResult);
      } else if (leadingResult.TestResult == TestResult.Empty) {
        if (resultToAdd.TestResult != null && resultToAdd.TestResult.Mode == TestResultMode.Failure) {
          return addRelated(resultToAdd, leadingResult);
        }
        // The Partially info takes related items from both sides, the added result's first.
        TestResultCumulationInfo partially = getPartially(project);
        partially = addRelated(partially, resultToAdd);
        partially = addRelated(partially, leadingResult);
        return partially;
      } else if (leadingResult.TestResult != null && leadingResult.TestResult.Mode == TestResultMode.Failure) {
        return addRelated(leadingResult, resultToAdd);
      } else if (resultToAdd.TestResult != null && resultToAdd.TestResult.Mode == TestResultMode.Failure) {
        return addRelated(resultToAdd, leadingResult);
      } else {
        TestResultCumulationInfo partially = getPartially(project);
        partially = addRelated(partially, resultToAdd);
        partially = addRelated(partially, leadingResult);
        return partially;
      }
    }

    private static TestResultCumulationInfo getPartially(Project project) {
      TestResult partially = TestResult.Partially ?? project.TestRunManager.AutoGeneratePartialResult();
      return partially;
    }

    /// <summary>
    /// Returns how many entries the target grew by, not counting entries updated in place. Example:
    /// a target holding references 1 and 2 and a source holding 2 and 3 appends 3 and returns 1.
    /// Entry 2 is overwritten only if the source's CumulationRelevantDate is later. An empty target
    /// is replaced by the source list itself, so both then share one list.
    /// </summary>
    public static int AddRelated(ref List<SimpleTestResultCumulationInfo> addTo, List<SimpleTestResultCumulationInfo> addFrom) {
      if (addTo == null) {
        addTo = new List<SimpleTestResultCumulationInfo>();
      }
      var count = addTo.Count;
      if (addFrom != null && addFrom.Count > 0) {
        if (addTo == null || addTo.Count <= 0) {
          addTo = addFrom;
        } else {
          foreach (var info in addFrom) {
            var findInfo = addTo.Find(x => x.ReferenceID == info.ReferenceID);
            if (findInfo == null) {
              addTo.Add(info);
            } else {
              if (info.CumulationRelevantDate > findInfo.CumulationRelevantDate) {
                findInfo.CopyFrom(info);
              }
            }
          }
        }
      }
      var dc = addTo.Count;
      return dc - count;
    }

    private static TestResultCumulationInfo addRelated(TestResultCumulationInfo result, TestResultCumulationInfo copyRelatedFrom) {
      // When there is nothing to copy, result is returned as is, including null.
      if (result == null || copyRelatedFrom == null || copyRelatedFrom.RelatedResultItems == null || copyRelatedFrom.RelatedResultItems.Count <= 0) {
        return result;
      }
      var e = result.RelatedResultItems;
      AddRelated(ref e, copyRelatedFrom.RelatedResultItems);
      result.RelatedResultItems = e;
      return result;
    }
  }
}
