/*
 * Immutable record bundling what creating a test run needs: the plan, environment choices, case
 * and variant items, counts and limits, and data-row sources.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Record equality compares the list members by reference, not by contents.
/// </summary>
public sealed record TestRunCreationContext(int TestPlanId, string TestPlanTitle, string TestPlanPath, string DefaultTitle, IReadOnlyList<string> Environments, string SelectedEnvironment, IReadOnlyList<TestRunCreationCaseItem> TestCases, IReadOnlyList<TestRunCreationVariantItem> Variants, int FilteredTestCaseCount, int TotalTestCaseCount, int Offset, bool HasMore, bool VariantSelectionRequired, int MaximumExplicitCaseCount, int MaximumExplicitVariantCount, int MaximumEffectiveCaseCount, IReadOnlyList<TestRunCreationDataRowSource> DataRowSources);
