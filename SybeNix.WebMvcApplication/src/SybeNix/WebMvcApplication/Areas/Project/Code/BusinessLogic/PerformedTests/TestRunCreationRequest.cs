/*
 * Immutable record carrying a test-run creation submission: plan, title, environment, case and
 * variant selections, execution mode and optional data rows.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Each selection mode is followed by its own id collection; DataRows may be omitted.
/// </summary>
public sealed record TestRunCreationRequest(int TestPlanId, string Title, string Environment, TestRunCreationSelectionMode CaseSelectionMode, IReadOnlyCollection<int> PlannedTestCaseIds, TestRunCreationSelectionMode VariantSelectionMode, IReadOnlyCollection<int> TestCaseVariantIds, TestRunCreationExecutionMode ExecutionMode, TestRunDataRowSelection? DataRows = null);
