/*
 * Holds the workbench launch contract's version string and its cap of four missing inputs.
 */
using RuntimeWebMain.QualityReports;
using RuntimeWebMain.AI.TestSelection;

namespace RuntimeWebMain.AI.Workbenches
{
    public static class AiWorkbenchContract
    {
        public const string Version = "ai-workbench-launch/v1";
        public const int MaximumMissingInputs = 4;
    }
}
