/*
 * Reports one scripted command run: exit code, trimmed output and error text, and whether it was
 * cancelled.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Parameters
{
    public sealed class ExecutionApiRunResult
    {
        public int exitCode { get; set; }

        public bool cancelled { get; set; }

        public string output { get; set; }
        public string error { get; set; }
    }
}
