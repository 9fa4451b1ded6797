/*
 * Holds run's exit code, cancel flag and captured output and error for scripts to read.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Parameters;

public sealed class ExecutionApiRunResult
{
    public int exitCode { get; set; }

    public bool cancelled { get; set; }

    public string output { get; set; }

    public string error { get; set; }
}
