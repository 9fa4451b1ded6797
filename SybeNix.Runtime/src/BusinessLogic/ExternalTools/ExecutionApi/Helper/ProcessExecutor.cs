/*
 * Starts an external program from a single command line string and can wait for it to finish.
 * While it waits, it collects standard output and error and checks the exit code. StartProgram
 * runs one attempt per loop pass. Each attempt first has checkSplitFileName turn the string into a
 * program and its arguments, then either returns right after starting or polls for exit and
 * cancellation. Failed attempts can be retried after a pause, and StartProgramInput and
 * StartProgramResult carry the settings and the collected text.
 */
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.ExternalTools.ExecutionApi.Helper;

public static class ProcessExecutor
{
    public static StartProgramResult StartProgram(StartProgramInput input)
    {
        var result = new StartProgramResult();

        // Counts attempts, not retries. With RetryCount 3 and a positive success code, attempts 1,
        // 2 and 3 run, and the third failure is rethrown. RetryCount 0 or 1 allows a single
        // attempt.
        var tryCounter = 0;

        while (true)
        {
            try
            {
                tryCounter++;

                LogCentral.Current.Info("About to execute: {0}", input.CommandLine);

                var fileName = input.CommandLine;
                var arguments = string.Empty;
                // The arguments start empty, so the whole command line goes through the split
                // rules below.
                checkSplitFileName(ref fileName, ref arguments);

                LogCentral.Current.Info("File name: {0}", fileName);

                // Output and error are redirected only when waiting, so a program that is not
                // waited for writes to no captured stream.
                var startInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = input.WaitForExit,
                    RedirectStandardError = input.WaitForExit
                };

                using (var proc = new Process())
                {
                    proc.StartInfo = startInfo;
                    proc.EnableRaisingEvents = input.WaitForExit;

                    var output = string.Empty;
                    var error = string.Empty;

                    // Each line is logged according to LogMode and then appended trimmed, with a
                    // newline. A null line, which marks the end of the stream, adds just a
                    // newline, and the final Trim removes it.
                    proc.OutputDataReceived += (_, e) =>
                    {
                        switch (input.LogMode)
                        {
                            case StartProgramLogMode.Normal:
                                LogCentral.Current.Info(e.Data);
                                break;

                            case StartProgramLogMode.OutputWindowOnly:
                                Console.WriteLine(e.Data);
                                break;

                            case StartProgramLogMode.None:
                                break;

                            default:
                                throw new ArgumentOutOfRangeException(input.LogMode.ToString());
                        }

                        output += (e.Data ?? string.Empty).Trim() + Environment.NewLine;
                    };

                    // Error lines are always logged at Info level, whatever LogMode says.
                    proc.ErrorDataReceived += (_, e) =>
                    {
                        LogCentral.Current.Info(e.Data);
                        error += (e.Data ?? string.Empty).Trim() + Environment.NewLine;
                    };

                    LogCentral.Current.Info("--> Output/error: ");
                    if (input.LogMode == StartProgramLogMode.None)
                        LogCentral.Current.Info("<Due to log mode, no output will be printed>");

                    proc.Start();

                    // Without waiting, nothing is read or checked, and the result keeps its
                    // defaults: null Output and Error and ExitCode 0.
                    if (input.WaitForExit)
                    {
                        proc.BeginOutputReadLine();
                        proc.BeginErrorReadLine();

                        while (!proc.HasExited)
                        {
                            // Waits at most 500 ms per pass before checking for cancellation, so a
                            // cancel is noticed within about half a second.
                            proc.WaitForExit(500);

                            try
                            {
                                CancelHelper.CheckThrowCancel(input.Cancelable);
                            }
                            catch (OperationCanceledException)
                            {
                                // Without the kill flag the program keeps running while the
                                // cancellation moves on to the caller.
                                if (input.KillExternalProgramOnCancel)
                                    proc.Kill();
                                throw;
                            }
                        }

                        // Lets the asynchronous readers deliver the remaining output.
                        proc.WaitForExit();

                        LogCentral.Current.Info("<-- Output/error.");

                        LogCentral.Current.Info("Finished executing: {0}", input.CommandLine);
                        LogCentral.Current.Info("Exit code is '{0}'.", proc.ExitCode);

                        // The check is skipped when SuccessReturnCode is int.MinValue or
                        // CheckReturnCode is false. With success code 0 and exit code 2 it throws,
                        // and the catch below rethrows that at once because 0 is not positive.
                        if (input.SuccessReturnCode != int.MinValue && input.CheckReturnCode && proc.ExitCode != input.SuccessReturnCode)
                            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
                            throw new Exception(
                                string.Format(
                                    Resources.ExitCodeUnexpected,
                                    proc.ExitCode,
                                    input.SuccessReturnCode,
                                    input.CommandLine));

                        // Both texts are trimmed as a whole, which drops the leading and trailing
                        // blank lines left by empty or null lines.
                        result.Output = output.Trim();
                        result.Error = error.Trim();
                        result.ExitCode = proc.ExitCode;
                    }

                    // Returning inside the using block disposes the Process object before the
                    // caller sees the result.
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Retries happen only when the success code is positive. Otherwise every failure is
                // rethrown at once, and cancellation is always rethrown at once.
                if (input.SuccessReturnCode <= 0 || ex is OperationCanceledException)
                    throw;

                LogCentral.Current.Info("Finished executing: {0}", input.CommandLine);
                LogCentral.Current.Info("");
                LogCentral.Current.Info("Exception caught: {0}", ex);

                // The attempt that has just failed is already counted, so this compares completed
                // attempts with the limit.
                if (tryCounter >= input.RetryCount)
                {
                    LogCentral.Current.Info("Retry count of '{0}' reached, giving up, forwarding exception.", input.RetryCount);
                    throw;
                }

                LogCentral.Current.Info("Retry count of '{0}' NOT reached, currently '{1}', sleeping for {2} ms.", input.RetryCount, tryCounter, input.SleepFor);
                // Sleeps for SleepFor, 2000 ms by default, then loops to start a fresh process.
                Thread.Sleep(input.SleepFor);
            }
        }
    }

    /// <summary>
    /// Splits a command line into a program and its arguments. Strings that start with http, https,
    /// ftp or file URL prefixes, or that name an existing file or folder, stay whole. Otherwise a
    /// leading quoted part becomes the program, as in a quoted path followed by -v, where the
    /// program keeps its quotes and the arguments are "-v". An unquoted string splits at its first
    /// space, so "notepad.exe readme.txt" gives program notepad.exe and argument readme.txt. A path
    /// containing spaces must be quoted to stay whole.
    /// </summary>
    private static void checkSplitFileName(ref string fileName, ref string arguments)
    {
        if (!string.IsNullOrEmpty(fileName))
        {
            if (fileName.IndexOf("http://", StringComparison.Ordinal) == 0
                || fileName.IndexOf("https://", StringComparison.Ordinal) == 0
                || fileName.IndexOf("ftp://", StringComparison.Ordinal) == 0
                || fileName.IndexOf("file://", StringComparison.Ordinal) == 0)
                return;

            if (!File.Exists(fileName) && !Directory.Exists(fileName))
            {
                var originalFileName = fileName;

                if (!string.IsNullOrEmpty(fileName))
                    fileName = fileName.Trim();

                if (!string.IsNullOrEmpty(arguments))
                    arguments = arguments.Trim();

                // Splitting is tried only for strings longer than two characters and only while no
                // arguments exist yet.
                if (string.IsNullOrEmpty(arguments) && !string.IsNullOrEmpty(fileName) && fileName.Length > 2)
                {
                    if (fileName.StartsWith("\""))
                    {
                        var secondIndexOfQuote = fileName.IndexOf("\"", 1, StringComparison.Ordinal);

                        // A closing quote at the very end leaves nothing to split off, so the
                        // string stays one piece.
                        if (secondIndexOfQuote > 0 && fileName.Length > secondIndexOfQuote + 1)
                        {
                            arguments = fileName.Substring(secondIndexOfQuote + 1).Trim();
                            fileName = fileName.Substring(0, secondIndexOfQuote + 1).Trim();
                        }
                    }
                    else
                    {
                        var nextIndexOfSpace = fileName.IndexOf(" ", StringComparison.Ordinal);

                        if (nextIndexOfSpace > 0 && fileName.Length > nextIndexOfSpace + 1)
                        {
                            arguments = fileName.Substring(nextIndexOfSpace + 1).Trim();
                            fileName = fileName.Substring(0, nextIndexOfSpace + 1).Trim();
                        }
                    }
                }

                if (!string.IsNullOrEmpty(fileName))
                {
                    // Outer quotes are stripped only for the existence check; fileName itself
                    // keeps them.
                    var trimmedOnceMore = fileName.Trim('"');

                    // If nothing was split off and the name does not exist either, the original
                    // string is restored. Arguments found by the split are kept.
                    if (string.IsNullOrEmpty(arguments) && !File.Exists(trimmedOnceMore) && !Directory.Exists(trimmedOnceMore))
                    {
                        fileName = originalFileName;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Settings for StartProgram. Unset values mean success code 0, exit code not checked, no
    /// waiting, Normal logging and a 2000 ms pause between attempts.
    /// </summary>
    public sealed class StartProgramInput
    {
        public StartProgramLogMode LogMode { get; set; } = StartProgramLogMode.Normal;

        public string CommandLine { get; set; }

        /// <summary>
        /// int.MinValue turns off the exit code check; zero or a negative value also turns off
        /// retries.
        /// </summary>
        public int SuccessReturnCode { get; set; }

        public bool CheckReturnCode { get; set; }

        public TimeSpan SleepFor { get; set; } = TimeSpan.FromMilliseconds(2000);

        /// <summary>
        /// Upper limit on the total number of attempts, counting the first.
        /// </summary>
        public int RetryCount { get; set; }

        public bool WaitForExit { get; set; }

        public Cancelable Cancelable { get; set; }

        public bool KillExternalProgramOnCancel { get; set; }
    }

    /// <summary>
    /// Collected text and exit code; these keep their defaults when the program is not waited for.
    /// </summary>
    public sealed class StartProgramResult
    {
        public string Output { get; set; }

        public string Error { get; set; }

        public int ExitCode { get; set; }
    }

    /// <summary>
    /// None hides standard output lines, and OutputWindowOnly writes them to the console instead of
    /// the log. Error lines are logged under every mode.
    /// </summary>
    public enum StartProgramLogMode
    {
        None,

        Normal,

        OutputWindowOnly,
    }
}
