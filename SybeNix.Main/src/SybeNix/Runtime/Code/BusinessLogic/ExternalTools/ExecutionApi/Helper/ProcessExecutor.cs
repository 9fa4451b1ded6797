/*
 * Runs an external program from one command line, optionally waits for it and collects its
 * standard output and error. StartProgram first lets checkSplitFileName split the command line
 * into a file name and arguments, then starts the process without the shell and with both streams
 * redirected. While waiting, it polls for cancellation every 500 ms and may kill the process. It
 * then checks the exit code. Failed attempts are repeated with a pause, but only when a positive
 * success code is set; cancellation is never repeated.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Helper
{
    public static class ProcessExecutor
    {
        public static StartProgramResult StartProgram(StartProgramInput input)
        {
            var ret = new StartProgramResult();

            // Counts attempts, not retries: it is 1 during the first try. With RetryCount 3, the
            // third failure hits 3 >= 3 and is rethrown, so RetryCount is the total number of
            // attempts, and 0 or 1 both allow just one.
            var retryCount = 0;

            // Leaves only through the return after an attempt or a rethrow from one of the catch
            // blocks.
            while (true)
            {
                try
                {
                    retryCount++;

                    LogCentral.Current.Info("About to execute: {0}", input.CommandLine);

                    var startInfo = input.CommandLine;
                    var arguments = string.Empty;
                    // Arguments start empty here, so checkSplitFileName is free to split the
                    // command line itself.
                    checkSplitFileName(ref startInfo, ref arguments);

                    LogCentral.Current.Info("File name: {0}", startInfo);

                    // Redirecting the streams requires UseShellExecute to be false.
                    var psi = new ProcessStartInfo
                    {
                        FileName = startInfo,
                        Arguments = arguments,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };

                    using (var process = new Process
                           {
                               StartInfo = psi,
                               EnableRaisingEvents = input.WaitForExit
                           })
                    {
                        string output = string.Empty;
                        string error = string.Empty;

                        process.OutputDataReceived += (_, o) =>
                        {
                            // The log mode only decides how standard output is echoed; it is
                            // captured into output in every mode, and an undefined enum value
                            // throws.
                            switch (input.LogMode)
                            {
                                case StartProgramLogMode.Normal:
                                    LogCentral.Current.Info(o.Data);
                                    break;
                                case StartProgramLogMode.OutputWindowOnly:
                                    Console.WriteLine(o.Data);
                                    break;
                                case StartProgramLogMode.None:
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException(input.LogMode.ToString());
                            }

                            // Each line is trimmed and ends with a newline, and the null data that
                            // marks the end of the stream adds an empty line. Example: " a ", "b",
                            // null gives "a\nb\n\n", which the final Trim turns into "a\nb".
                            output += (o.Data ?? string.Empty).Trim() + Environment.NewLine;
                        };

                        process.ErrorDataReceived += (_, o) =>
                        {
                            // Error lines are always written to the log, even in the None and
                            // OutputWindowOnly modes.
                            LogCentral.Current.Info(o.Data);

                            error += (o.Data ?? string.Empty).Trim() + Environment.NewLine;
                        };

                        LogCentral.Current.Info("--> Output/error: ");

                        if (input.LogMode == StartProgramLogMode.None)
                        {
                            LogCentral.Current.Info("<Due to log mode, no output will be printed>");
                        }

                        process.Start();

                        // Without waiting, the streams are never read, no exit code is checked and
                        // ret goes back with null Output and Error and ExitCode 0.
                        if (input.WaitForExit)
                        {
                            process.BeginOutputReadLine();
                            process.BeginErrorReadLine();
                            // The 500 ms timeout bounds how long a cancel request waits before it
                            // is noticed.
                            while (!process.HasExited)
                            {
                                process.WaitForExit(500);

                                try
                                {
                                    CancelHelper.CheckThrowCancel(input.Cancelable);
                                }
                                catch (OperationCanceledException)
                                {
                                    // Without KillExternalProgramOnCancel the program keeps
                                    // running after cancellation; disposing the Process object
                                    // does not stop it.
                                    if (input.KillExternalProgramOnCancel)
                                    {
                                        process.Kill();
                                    }

                                    throw;
                                }
                            }

                            // Waits until the asynchronous readers have delivered all remaining lines.
                            process.WaitForExit();

                            LogCentral.Current.Info("<-- Output/error.");

                            LogCentral.Current.Info("Finished executing: {0}", input.CommandLine);

                            LogCentral.Current.Info("Exit code is '{0}'.", process.ExitCode);

                            // A SuccessReturnCode of int.MinValue turns the exit code check off,
                            // whatever CheckReturnCode says.
                            if (input.SuccessReturnCode != int.MinValue)
                            {
                                if (input.CheckReturnCode &&
                                    process.ExitCode != input.SuccessReturnCode)
                                {
                                    // This exception is caught below, so with a positive
                                    // SuccessReturnCode a wrong exit code leads to another
                                    // attempt.
                                    throw new Exception(
                                        string.Format(Resources.ExitCodeUnexpected, process.ExitCode,
                                            input.SuccessReturnCode, input.CommandLine));
                                }
                            }

                            ret.Output = output.Trim();
                            ret.Error = error.Trim();

                            ret.ExitCode = process.ExitCode;
                        }

                        return ret;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Caught before the general handler so that cancellation is never treated as a
                    // failure worth retrying.
                    throw;
                }
                catch (Exception ex)
                {
                    // SuccessReturnCode of 0, the default and what the script run method passes
                    // unless told otherwise, or any negative value makes the first failure final.
                    if (input.SuccessReturnCode <= 0)
                    {
                        // no auto return -> no retry
                        throw;
                    }

                    LogCentral.Current.Info("Finished executing: {0}", input.CommandLine);

                    LogCentral.Current.Info("");
                    LogCentral.Current.Info("Exception caught: {0}", ex);

                    if (retryCount >= input.RetryCount)
                    {
                        LogCentral.Current.Info("Retry count of '{0}' reached, giving up, forwarding exception.",
                            input.RetryCount);

                        throw;
                    }

                    LogCentral.Current.Info(
                        "Retry count of '{0}' NOT reached, currently '{1}', sleeping for {2} ms.",
                        input.RetryCount, retryCount, input.SleepFor);

                    // Waits SleepFor between attempts, 2000 ms unless the caller changes it.
                    Thread.Sleep(input.SleepFor);
                }
            }
        }

        /// <summary>
        /// Leaves fileName alone when it names an existing file or directory or begins with an
        /// http, https, ftp or file scheme. Otherwise, if arguments is empty, it splits at the
        /// closing quote of a leading quoted part or at the first space. Examples: "tool.exe -v
        /// out.txt" gives "tool.exe" and "-v out.txt", and "\"my tool.exe\" -x" keeps the quotes
        /// and gives "\"my tool.exe\"" and "-x".
        /// </summary>
        private static void checkSplitFileName(ref string fileName, ref string arguments)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                // skip urls
                if (fileName.IndexOf("http://", StringComparison.Ordinal) == 0 ||
                    fileName.IndexOf("https://", StringComparison.Ordinal) == 0 ||
                    fileName.IndexOf("ftp://", StringComparison.Ordinal) == 0 ||
                    fileName.IndexOf("file://", StringComparison.Ordinal) == 0)
                {
                    return;
                }

                if (!File.Exists(fileName) && !Directory.Exists(fileName))
                {
                    var old = fileName;

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        fileName = fileName.Trim();
                    }

                    if (!string.IsNullOrEmpty(arguments))
                    {
                        arguments = arguments.Trim();
                    }

                    // Needs more than two characters and something after the split point, so a
                    // lone quoted path with nothing after it is not split.
                    if (string.IsNullOrEmpty(arguments) && !string.IsNullOrEmpty(fileName) && fileName.Length > 2)
                    {
                        if (fileName.StartsWith("\""))
                        {
                            var pos = fileName.IndexOf("\"", 1, StringComparison.Ordinal);
                            if (pos > 0 && fileName.Length > pos + 1)
                            {
                                arguments = fileName.Substring(pos + 1).Trim();
                                fileName = fileName.Substring(0, pos + 1).Trim();
                            }
                        }
                        else
                        {
                            var pos = fileName.IndexOf(" ", StringComparison.Ordinal);
                            if (pos > 0 && fileName.Length > pos + 1)
                            {
                                arguments = fileName.Substring(pos + 1).Trim();
                                fileName = fileName.Substring(0, pos + 1).Trim();
                            }
                        }
                    }

                    // The split is kept only if the new file name, with quotes stripped, exists as
                    // a file or directory relative to the current directory; otherwise fileName
                    // goes back to the original text, so a bare name such as "cmd /c dir" stays
                    // whole.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        var check = fileName.Trim('"');
                        if (!File.Exists(check) && !Directory.Exists(check))
                        {
                            fileName = old;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Settings for one StartProgram call, shared unchanged by all its attempts.
        /// </summary>
        public sealed class StartProgramInput
        {
            public string CommandLine { get; set; }

            public TimeSpan SleepFor { get; set; } = TimeSpan.FromMilliseconds(2000);

            /// <summary>
            /// Expected exit code; int.MinValue disables the check, and only a positive value
            /// enables retries.
            /// </summary>
            public int SuccessReturnCode { get; set; }

            public bool CheckReturnCode { get; set; }

            public StartProgramLogMode LogMode { get; set; } = StartProgramLogMode.Normal;

            /// <summary>
            /// Total number of attempts allowed once retries are enabled, as traced at the attempt
            /// counter.
            /// </summary>
            public int RetryCount { get; set; }

            /// <summary>
            /// False starts the program and returns at once, with nothing captured.
            /// </summary>
            public bool WaitForExit { get; set; }

            public Cancelable Cancelable { get; set; }
            public bool KillExternalProgramOnCancel { get; set; }
        }

        /// <summary>
        /// Filled only when the caller waits for the program to exit.
        /// </summary>
        public sealed class StartProgramResult
        {
            public string Output { get; set; }
            public string Error { get; set; }

            public int ExitCode { get; set; }
        }

        /// <summary>
        /// Controls only how standard output lines are echoed: to the log, to the console or not at
        /// all.
        /// </summary>
        public enum StartProgramLogMode
        {
            None = 0,
            Normal = 1,
            OutputWindowOnly = 2
        }
    }
}
