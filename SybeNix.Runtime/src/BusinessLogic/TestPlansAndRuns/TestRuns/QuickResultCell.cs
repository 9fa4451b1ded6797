/*
 * An immutable quick result cell: its code, the raw value text and the associated test result
 * definition.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public readonly record struct QuickResultCell(
   QuickResultCellCode Code,
   string ValueRaw,
   TestResult ResultDefinition);
