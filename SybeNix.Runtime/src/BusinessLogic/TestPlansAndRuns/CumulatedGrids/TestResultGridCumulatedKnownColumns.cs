/*
 * Holds the column names of the cumulated test result grid as string constants, each equal to its
 * own identifier.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;

public static class TestResultGridCumulatedKnownColumns {

   /// <summary>
   /// Each value comes from nameof, so renaming a constant also changes its string, and data keyed
   /// by the old name no longer matches; as const, values are compiled into callers.
   /// </summary>
   public const string Date = nameof(Date);
   public const string Result = nameof(Result);
   public const string ResultItemID = nameof(ResultItemID);
   public const string PlannedTestCaseVariantID = nameof(PlannedTestCaseVariantID);
   public const string ResultTextColor = nameof(ResultTextColor);
   public const string ResultChartColor = nameof(ResultChartColor);
   public const string Description = nameof(Description);
   public const string DescriptionFull = nameof(DescriptionFull);
   public const string Environment = nameof(Environment);
   public const string Path = nameof(Path);
   public const string TestCaseID = nameof(TestCaseID);
   public const string TestCaseVariantID = nameof(TestCaseVariantID);
   public const string TestCase = nameof(TestCase);
   /// <summary>
   /// The value keeps the casing "BugTrackerId", unlike the "ID" suffix of the other identifier
   /// columns, so case-sensitive lookups must match it exactly.
   /// </summary>
   public const string BugTrackerId = nameof(BugTrackerId);
   public const string TestCasePrerequisites = nameof(TestCasePrerequisites);
   public const string TestCaseTestSteps = nameof(TestCaseTestSteps);
   public const string TestCaseExpectedResults = nameof(TestCaseExpectedResults);
   public const string Variant = nameof(Variant);
   public const string Duration = nameof(Duration);
   public const string Tester = nameof(Tester);
   public const string TesterAlt = nameof(TesterAlt);

}
