/*
 * Gives scripts a logging call, path joining, the project's base folder and a way to run an
 * external command line. The run method expands file path macros in the command line, turns the
 * log mode text into the executor's enum and passes these settings, plus the cancel settings from
 * the shared executor context, to ProcessExecutor.StartProgram. It then copies the exit code and
 * captured text into an ExecutionApiRunResult. Cancellation is reported in that result, while
 * every other failure propagates to the calling script.
 */
using System;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.Execution;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Helper;
using SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Parameters;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi
{
    //! \remark PSEUDO CLASS, see app_global.lua
    public sealed class ExecutionApiSystemScriptObject : ScriptObjectBase
    {
        public ExecutionApiSystemScriptObject(InternalExternalToolCallScriptExecutorContext information) : base(information)
        {
        }

        public void log(string text)
        {
            LogCentral.Current.Info(text);
        }

        public string combine(string s1, string s2)
        {
            return ZspPathHelper.Combine(s1, s2);
        }

        /// <summary>
        /// Read through the base class on each access, so it follows whatever project the shared
        /// context holds at that moment.
        /// </summary>
        public string baseFolderPath => Project.BaseFolderPathFlat;

        public ExecutionApiRunResult run(string commandLine, int successReturnCode = 0, int retryCount = 0,
            string logMode = null, bool waitForExit = true, bool checkReturnCode = true)
        {
            var result = new ExecutionApiRunResult();

            // Macro expansion sits outside the try, so anything it throws reaches the script
            // directly rather than being turned into a cancelled result.
            commandLine = LogCentral.ExpandFilePathMacros(commandLine);

            try
            {
                // A null or empty logMode means Normal, and any other text goes through
                // ConvertHelper.ToEnum.
                var internalLogMode =
                    string.IsNullOrEmpty(logMode)
                        ? ProcessExecutor.StartProgramLogMode.Normal
                        : ConvertHelper.ToEnum<ProcessExecutor.StartProgramLogMode>(logMode);

                var rc = ProcessExecutor.StartProgram(new ProcessExecutor.StartProgramInput
                {
                    CommandLine = commandLine,
                    SuccessReturnCode = successReturnCode,
                    CheckReturnCode = checkReturnCode,
                    LogMode = internalLogMode,
                    Cancelable = Information.Environment.Cancelable,
                    RetryCount = retryCount,
                    WaitForExit = waitForExit,
                    KillExternalProgramOnCancel = Information.Environment.KillExternalProgramOnCancel
                });

                // With waitForExit false, StartProgram returns an untouched result, so the script
                // gets exitCode 0 and null output and error.
                result.exitCode = rc.ExitCode;
                result.output = rc.Output;
                result.error = rc.Error;
            }
            catch (OperationCanceledException)
            {
                // Cancellation while waiting is turned into data: exitCode -1 with cancelled set,
                // and output and error left null.
                result.exitCode = -1;
                result.cancelled = true;
            }

            return result;
        }
    }
}
