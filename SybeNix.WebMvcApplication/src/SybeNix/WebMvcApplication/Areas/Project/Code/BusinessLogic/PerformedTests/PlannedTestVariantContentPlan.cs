/*
 * Three immutable records report how a content operation on a planned test case variant turned
 * out: a status code, the case and variant, and either three HTML texts, a bare change count, or
 * quick rows and fields with added, updated and removed counts.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;




public sealed record PlannedTestVariantTextPlan(PlannedTestVariantContentCode Code, PlannedTestCase PlannedTestCase, PlannedTestCaseVariant Variant, string PrerequisitesHtml, string TestStepsHtml, string ExpectedResultsHtml, int ChangedCount)
{
	/// <summary>
	/// Any code other than Succeeded reads as failure, and the other fields still hold whatever
	/// values were passed in.
	/// </summary>
	public bool IsSuccess => Code == PlannedTestVariantContentCode.Succeeded;
}//End of Class PlannedTestVariantTextPlan




public sealed record PlannedTestVariantTextResult(PlannedTestVariantContentCode Code, PlannedTestCase PlannedTestCase, PlannedTestCaseVariant Variant, int ChangedCount)
{
	public bool IsSuccess => Code == PlannedTestVariantContentCode.Succeeded;
}//End of Class PlannedTestVariantTextResult




/// <summary>
/// Rows and Fields are read-only lists, so callers cannot add to or remove from them through this
/// record.
/// </summary>
public sealed record PlannedTestVariantQuickRowsPlan(PlannedTestVariantContentCode Code, PlannedTestCase PlannedTestCase, PlannedTestCaseVariant Variant, IReadOnlyList<TestLibraryQuickRowInput> Rows, IReadOnlyList<QuickStyleField> Fields, int AddedCount, int UpdatedCount, int RemovedCount)
{
	public bool IsSuccess => Code == PlannedTestVariantContentCode.Succeeded;
}//End of Class PlannedTestVariantQuickRowsPlan
