/*
 * Gives scripts logging, path combining, the project's base folder and a way to run external
 * command lines. run passes the environment's cancel handle and kill-on-cancel flag on to
 * ProcessExecutor and gives back the exit code and the captured output and error text. A
 * cancellation becomes a flag in the result instead of an exception.
 */
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Helper;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Parameters;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi;

public sealed class ExecutionApiSystemScriptObject(InternalExternalToolCallScriptExecutorContext information) : ScriptObjectBase(information)
{
    public void log(string text) => LogCentral.Current.Info(text);

    public string combine(string s1, string s2) => ZspPathHelper.Combine(s1, s2);

    public string baseFolderPath => Project.BaseFolderPathFlat;

    public ExecutionApiRunResult run(string commandLine, int successReturnCode = 0, int retryCount = 0, string logMode = null, bool waitForExit = true, bool checkReturnCode = true)
    {
        var result = new ExecutionApiRunResult();

        // Macros in the command line are expanded before it is split into program and arguments.
        commandLine = LogCentral.ExpandFilePathMacros(commandLine);

        try
        {
            // An empty or null logMode means Normal; any other text is converted by name to the
            // log mode enum.
            var m = string.IsNullOrEmpty(logMode) ? ProcessExecutor.StartProgramLogMode.Normal : ConvertHelper.ToEnum<ProcessExecutor.StartProgramLogMode>(logMode);

            var input = new ProcessExecutor.StartProgramInput()
            {
                CommandLine = commandLine,
                SuccessReturnCode = successReturnCode,
                CheckReturnCode = checkReturnCode,
                LogMode = m,
                Cancelable = Information.Environment.Cancelable,
                RetryCount = retryCount,
                WaitForExit = waitForExit,
                KillExternalProgramOnCancel = Information.Environment.KillExternalProgramOnCancel
            };

            // SleepFor is not set here, so retries wait the default 2000 ms. Retries happen only
            // when successReturnCode is positive.
            var pr = ProcessExecutor.StartProgram(input);

            // When waitForExit is false, StartProgram returns at once, so this gives exitCode 0
            // and null output and error.
            result.exitCode = pr.ExitCode;
            result.output = pr.Output;
            result.error = pr.Error;
        }
        catch (OperationCanceledException)
        {
            result.exitCode = -1;
            result.cancelled = true;
        }

        return result;
    }
}
