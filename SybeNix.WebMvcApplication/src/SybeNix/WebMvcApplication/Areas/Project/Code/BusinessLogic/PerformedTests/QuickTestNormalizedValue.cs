/*
 * Holds one normalized quick-test value: its result code, raw text and result definition.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    /// <summary>
    /// As a record, two instances compare equal when all three members are equal.
    /// </summary>
    internal sealed record QuickTestNormalizedValue(
        QuickTestResultCode Code,
        string ValueRaw,
        TestResult ResultDefinition);
}
