/*
 * Three import outcomes; Success is 0 and so the default.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports
{
    public enum JUnitImportOutcome
    {
        Success,
        Failure,
        Skipped
    }
}
