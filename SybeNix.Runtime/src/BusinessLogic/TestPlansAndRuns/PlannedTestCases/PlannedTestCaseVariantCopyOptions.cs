/*
 * Holds the settings for copying a planned test case variant: clone mode, whether result items and
 * bug tracker items are copied, and a copying delegate. They are built either from a planned test
 * case's copy options or from defaults.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseVariantCopyOptions
{
   /// <summary>
   /// Takes all four settings from the planned test case options, so variant copies follow the
   /// choices made for the parent copy.
   /// </summary>
   public PlannedTestCaseVariantCopyOptions(PlannedTestCaseCopyOptions copyFrom)
   {
      CopyTestCaseResultItems = copyFrom.CopyTestCaseResultItems;
      CopyBugTrackerItems = copyFrom.CopyBugTrackerItems;
      PlannedTestCaseVariantCopying = copyFrom.PlannedTestCaseVariantCopying;
      CloneMode = copyFrom.CloneMode;
   }

   /// <summary>
   /// Defaults copy neither result items nor bug tracker items and clone all test cases; the
   /// copying delegate stays null.
   /// </summary>
   public PlannedTestCaseVariantCopyOptions()
   {
      CopyTestCaseResultItems = false;
      CopyBugTrackerItems = false;
      CloneMode = TestRunCloneMode.CloneAllTestCases;
   }

   public TestRunCloneMode CloneMode { get; set; }

   public bool CopyTestCaseResultItems { get; set; }

   public bool CopyBugTrackerItems { get; set; }

   public PlannedTestCaseVariantCopyingDelegate PlannedTestCaseVariantCopying { get; set; }
}
