/*
 * Carries the outcome of a quick row edit on a planned test case variant: a status code, the
 * affected case and variant, and counts of added, updated and removed rows.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Ralvenor.VoyagerLibrary.Core;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public sealed record PlannedTestVariantQuickRowsResult(
   PlannedTestVariantContentCode Code,
   PlannedTestCase? PlannedTestCase,
   PlannedTestCaseVariant? Variant,
   int AddedCount,
   int UpdatedCount,
   int RemovedCount)
{
   /// <summary>
   /// Success depends on Code alone; the case, variant and counts are not checked here.
   /// </summary>
   public bool IsSuccess => Code == PlannedTestVariantContentCode.Succeeded;
}

internal sealed record PlannedTestVariantTextSnapshot(
   string? PrerequisitesHtml,
   string? TestStepsHtml,
   string? ExpectedResultsHtml);
