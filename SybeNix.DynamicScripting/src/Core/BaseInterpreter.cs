/*
 * Compiles C# script text at run time with Roslyn and executes it, collecting the text the script
 * writes back through Write and WriteLine. Run wraps the script in a generated _Evaluator class
 * with fixed using directives plus UsingString. It compiles that class against runtime and
 * application assemblies, loads the bytes, and invokes the script's ExecuteScript__ method with
 * this interpreter as the argument. Compiled types are kept in a process-wide cache keyed by a
 * hash of the using and script text, so identical scripts compile once. Helpers expand
 * [scriptInclude] tags through the interpreter user, render the script with line numbers while
 * folding marked library blocks, and delete temporary source and assembly files left by ended
 * processes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.Data.SqlClient;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using ZetaShortPaths;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.DynamicScripting.Code.Core;

/// <summary>
/// Each instance holds one script text and one output buffer. SetTextToRun or LoadTextToRun
/// supplies the text before Run. Callers set Scope, which the generated xss and TX helpers read
/// through Context.
/// </summary>
public abstract class BaseInterpreter : AssemblyLoadContext, IDisposable {
    /// <summary>
    /// May be null when the parameterless constructor is used; then includes are removed without
    /// replacement and GetAdvancedLibrary adds only the empty marker block.
    /// </summary>
    private readonly IInterpreterUser _user;
    /// <summary>
    /// Output buffer: Run clears it to empty before executing, Write and WriteLine append to it,
    /// and Run returns its final value.
    /// </summary>
    private string _runResult;
    private string _runString;
    /// <summary>
    /// Blocks a nested Run on the same instance, such as a script calling Run on its own Context;
    /// Run clears it in a finally block, so a failed run does not leave the instance locked.
    /// </summary>
    private bool _scriptIsRunning;

    /// <summary>
    ///     Executes a pre-compiled type. The types have already been compiled in an earlier step.
    /// </summary>
    /// <param name="info"></param>
    private void doExecuteCompiledAssembly(CompiledAssemblyInfo info) {
        try {
            // A fresh _Evaluator instance is created for each execution, even on a cache hit, so
            // instance fields declared by the script start from their initializers every run.
            var evaluator = Activator.CreateInstance(info.CompiledType);
            // The method is looked up by name on the compiled type; if the script declares no
            // public method named ExecuteScript__, method is null, nothing runs and the output
            // stays empty.
            var method = info.CompiledType.GetMethod("ExecuteScript__");
            // The interpreter itself is the single argument, which gives the script access to
            // Write, WriteLine, Scope and the logging methods.
            method?.Invoke(evaluator, [this]);
        }
        catch (Exception ex) {
            // Any failure, including an exception thrown inside the script (which Invoke wraps in
            // TargetInvocationException), is rewrapped with the script's file and the numbered
            // generated source so the error can be located.
            throw new ScriptExecutionException(SybeNix.DynamicScripting.Properties.Resources.DynamicScripting_SR_BaseInterpreter_Run_ErrorExecutingScript, info.FilePathLoadedFrom,
                info.FinalCodeWithLineNumbers, ex);
        }
    }

    /// <summary>
    /// Matches a tag such as [scriptInclude type='x' source='lib.cs' /]; group 1 captures the type
    /// and group 2 the source. Quotes may be single or double, but a value cannot contain either
    /// quote character, and type must come before source.
    /// </summary>
    private readonly Regex _rxScriptInclude =
        new(@"\[scriptInclude\s*type\s*=\s*['""]([^'""]*)['""]\s*source\s*=\s*['""]([^'""]*)['""]\s*/\]");

    protected BaseInterpreter() { }

    protected BaseInterpreter(IInterpreterUser user) {
        _user = user;
    }

    /// <summary>
    /// Per-line state built by GetRawLines and read by GetRunString to decide which script lines to
    /// print and which to fold under an omit-block placeholder.
    /// </summary>
    private sealed class LineInfo {
        public bool ExpandBlock;
        public string LineContent = string.Empty;
        public int LineNumber;
        public bool IgnoreBlockEnd;
        public bool IgnoreBlockStart;
        public int IgnoreLevel;
        public int MatchingIgnoreBlockEndLineNumber;
        public bool DisplayLine = true;
    }

    /// <summary>
    ///     Using string that is put in above the class definition in the class file.
    /// </summary>
    public string UsingString { get; set; }

    /// <summary>
    /// Produces a prefix like P(4120)- from the current process id; parseProcessID reads it back
    /// during cleanup to tell whether the owning process still runs.
    /// </summary>
    private static string tempFilePrefixCurrentInstance => $"P({Process.GetCurrentProcess().Id})-";

    /// <summary>
    /// Both checks are always evaluated because of the non-short-circuit |; the result is true when
    /// either Trace or Info logging is on.
    /// </summary>
    public bool IsInternalLoggingEnabled => LogCentral.Current.IsLoggingEnabled(LogType.Trace)
                                            | LogCentral.Current.IsLoggingEnabled(LogType.Info);

    public TemplateScripting.RenderScope Scope { get; set; }
    public FileInfo FilePathLoadedFrom { get; set; }

    public void Dispose() {
        doDispose();
        GC.SuppressFinalize(this);
    }

    ~BaseInterpreter() {
        doDispose();
    }

    /// <summary>
    ///     Sets the string to be executed. Also resets FilePathLoadedFrom to <c>null</c>.
    /// </summary>
    /// <param name="text"></param>
    public virtual void SetTextToRun(string text) {
        _runString = text;
        FilePathLoadedFrom = null;
    }

    /// <summary>
    ///     Loads the script from the file and sets the string to be executed.
    ///     Also sets FilePathLoadedFrom.
    /// </summary>
    /// <param name="filePath"></param>
    public void LoadTextToRun(string filePath) {
        using (var sr = new StreamReader(filePath, Encoding.UTF8)) {
            var text = sr.ReadToEnd();
            FilePathLoadedFrom = new FileInfo(Path.GetFullPath(filePath));
            SetTextToRun(text);
        }
    }

    /// <summary>
    ///     Executes the text to be executed.
    /// </summary>
    /// <returns></returns>
    public string Run() {
        // A second call while the first is still executing throws before anything is reset, so the
        // outer run's output and flag are left intact.
        if (_scriptIsRunning) {
            throw new Exception(
                "Calling Run() for an already running instance of the BaseInterpreter. This is not allowed.");
        }

        _scriptIsRunning = true;

        try {
            // Cleared before the cache lookup so a cached run starts with empty output just like a
            // fresh compilation.
            _runResult = string.Empty;
            var runStringHash = calculateCurrentRunStringHash();

            // The cache is static and keyed by an int string hash; an entry is reused only when its
            // stored script text matches, and such a hit skips compilation, temp files and the
            // debug copy entirely.
            if (_cacheForCompiledAssemblies.TryGetValue(runStringHash, out var info) &&
                info.RunString == _runString && info.UsingString == UsingString) {
                // We have a cached compiled assembly in RAM. Reuse it.
                LogCentral.Current.LogInfo("Cache HIT for dynamically compiled assembly. Reusing the previous one.");
                // On a hit the cached type is executed directly; the finally block below still
                // resets _scriptIsRunning.
                doExecuteCompiledAssembly(info);

                return _runResult;
            }

            LogCentral.Current.LogInfo("Cache MISS for dynamically compiled assembly. Creating a new one.");

            // The generated source is built in a fixed order: standard using directives, then
            // UsingString, then a namespace and the _Evaluator class with helper members, then the
            // script text, then two closing braces. The script therefore lands inside the class
            // body and must consist of member declarations, including ExecuteScript__.
            var sb = new StringBuilder();

            sb.AppendLine("using System; ");
            sb.AppendLine("using System.Collections.Generic; ");
            sb.AppendLine("using System.Linq; ");
            sb.AppendLine("using System.Data; ");
            sb.AppendLine("using System.Diagnostics; ");
            sb.AppendLine("using Microsoft.Data.SqlClient; ");
            sb.AppendLine("using System.Data.OleDb; ");
            sb.AppendLine("using System.Xml; ");
            sb.AppendLine("using SybeNix.Runtime.Code.BusinessLogic.OrderPositions; ");
            sb.AppendLine("using SybeNix.Runtime.Code.BusinessLogic.Statistic; ");
            sb.AppendLine(
                $"using {typeof(SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.ConvertFormFormatInformation).Namespace}; ");
            // The namespace is taken from typeof, so it follows the real type rather than a
            // hard-coded name.
            sb.AppendLine($"using {typeof(StringHelper).Namespace}; ");

            // UsingString is inserted verbatim between the standard directives and the namespace,
            // so it must itself be valid using directives.
            if (!string.IsNullOrEmpty(UsingString)) {
                sb.AppendLine(UsingString);
            }

            sb.AppendLine("");
            sb.AppendLine("namespace SybeNix._Interpreter { ");
            sb.AppendLine("    public class _Evaluator { ");
            sb.AppendLine("");
            // xss returns its input unchanged when it is null or empty or when Scope has no
            // current project; otherwise it passes the text through the project's CheckPreventXss.
            sb.AppendLine("        public string xss( string s ) {");
            sb.AppendLine(
                "            if(string.IsNullOrEmpty(s) || Context.Scope.CurrentProject==null) return s;");
            sb.AppendLine(
                "            else return SybeNix.Runtime.Code.BusinessLogic.Projects.ProjectGeneralExtensions.CheckPreventXss(Context.Scope.CurrentProject, s);");
            sb.AppendLine("        }");
            sb.AppendLine("");
            sb.AppendLine("        private SybeNix.DynamicScripting.Code.Core.BaseInterpreter _context;");
            sb.AppendLine("");
            sb.AppendLine("        public SybeNix.DynamicScripting.Code.Core.BaseInterpreter Context");
            sb.AppendLine("        { get { return _context; } }");
            sb.AppendLine("");
            // TX forwards a key and format arguments to Scope.Translate.
            sb.AppendLine("        public string TX( string key, params object[] args )");
            sb.AppendLine("        { return Context.Scope.Translate(key, args); }");
            sb.AppendLine("");
            sb.AppendLine("");
            // The wrapper's own lines come first, so compiler diagnostic line numbers refer to the
            // whole generated source, not to the script.
            sb.AppendLine(_runString);
            sb.Append("} }");

            // Numbering covers the wrapper lines too: with an empty UsingString the wrapper
            // contributes 30 lines, so the script's first line appears as 031.
            var finalCodeWithLineNumbers = generateLineNumbers(sb.ToString());

            // Write the current run string to a temporary work file in the TEMP directory
            var fi_tempWorkFileCompileSource = getAddTemporaryFilePath(".cs");

            if (fi_tempWorkFileCompileSource == null) {
                throw new Exception("Could not create temporary file.");
            }

            // This .cs copy is only written to disk; the compilation below parses the in-memory
            // string, not this file.
            using (var sw = new StreamWriter(fi_tempWorkFileCompileSource.FullName)) {
                sw.Write(sb.ToString());
            }

            var runtimeDir = RuntimeEnvironment.GetRuntimeDirectory();
            var tree = CSharpSyntaxTree
                .ParseText(sb.ToString());

            // References are every System.*, Microsoft.*, mscorlib and netstandard file in the
            // runtime directory, skipping names containing .Native. and the SqlClient SNI library;
            // the application assemblies are appended below.
            var refPaths = Directory
                .GetFiles(runtimeDir, "*.dll")
                .Where(s => {
                    var f = Path.GetFileName(s);
                    return (f.StartsWithNoCase("System.") || f.StartsWithNoCase("Microsoft.") ||
                            f.StartsWithNoCase("mscorlib.dll") ||
                            f.StartsWithNoCase("netstandard.dll")) &&
                           (!f.ContainsNoCase(".Native.") && !f.ContainsNoCase("Microsoft.Data.SqlClient.SNI.dll"));
                })
                .Select(@file => MetadataReference.CreateFromFile(@file))
                .ToList();

            // add other references to the list
            var compilation = CSharpCompilation.Create(
                $"GARRAVIO -DynamicAssembly-{Math.Abs(Guid.NewGuid().GetHashCode())}",
                [tree],
                refPaths.Concat([
                    MetadataReference.CreateFromFile(typeof(SqlConnection).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(OleDbConnection).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(DataTable).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(XmlDocument).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(IOrderedQueryable).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(RuntimeAppBaseHost).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(HtmlHelper).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(LogCentral).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(VelbeLio.IOrderPosition).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(SybeNix.PlugInConnector.Common.IPlugInAssembly)
                        .Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(BaseInterpreter).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(BugTrackerItem).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(FileInfo).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(Cancelable).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(Image).Assembly.Location),
                    MetadataReference.CreateFromFile(typeof(StringHelper).Assembly.Location),
                ]),

                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

            // Compile the code
            using (var ms = new MemoryStream()) {
                var result = compilation.Emit(ms);

                if (result.Success == false) {
                    // Thrown outside the inner try, so it reaches the caller as a
                    // CompilingException carrying the diagnostics and is not rewrapped as a
                    // ScriptExecutionException.
                    throw new CompilingException(
                        SybeNix.DynamicScripting.Properties.Resources.DynamicScripting_SR_BaseInterpreter_Run_ErrorCompilingExpression,
                        FilePathLoadedFrom, finalCodeWithLineNumbers, result.Diagnostics);
                }

                try {
                    ms.Seek(0, SeekOrigin.Begin);

                    var fi = getAddTemporaryFilePath(".dll");

                    // Write the current compiled run string to a temporary work file in the TEMP directory
                    if (fi?.FullName == null) {
                        throw new ApplicationException("Could not create temporary file.");
                    }

                    // Write to temporary file, for debugging and in case the type loading below thows (stack-trace will then show the temp|assembly file-path
                    using (var fs = new FileStream(fi.FullName, FileMode.Create)) {
                        ms.WriteTo(fs);

                        Type type = null;

                        // Loaded from the in-memory bytes; the .dll file above is written from the
                        // same stream.
                        var assembly =
                            Assembly.Load(ms.ToArray());

                        // Find the dynamically created type
                        type = assembly.GetType("SybeNix._Interpreter._Evaluator");

                        // The name must match the namespace and class emitted by the wrapper in
                        // Run.
                        if (type == null) {
                            throw new ApplicationException("Type not found in assembly.");
                        }

                        // Create the information object for the compiled assembly and add it to the cache.
                        info = new CompiledAssemblyInfo {
                            CompiledType = type, FilePathLoadedFrom = FilePathLoadedFrom,
                            FinalCodeWithLineNumbers = finalCodeWithLineNumbers,
                            RunString = _runString, UsingString = UsingString
                        };

                        // Stored only after the type lookup succeeds but before execution, so a
                        // script that compiles yet throws at run time is still cached. AddOrUpdate
                        // replaces any entry under the same hash, such as one for different text
                        // that collided.
                        _cacheForCompiledAssemblies.AddOrUpdate(
                            runStringHash,
                            info,
                            (_, _) => info);

                        doExecuteCompiledAssembly(info);
                    }
                }
                catch (ScriptExecutionException) {
                    // Execution failures are already wrapped by doExecuteCompiledAssembly;
                    // rethrowing them keeps them from being wrapped twice.
                    throw;
                }
                catch (Exception exp) {
                    // Remaining failures here, such as temp-file, load or type-lookup errors, are
                    // wrapped with the same file and numbered source.
                    throw new ScriptExecutionException(
                        SybeNix.DynamicScripting.Properties.Resources.DynamicScripting_SR_BaseInterpreter_Run_ErrorExecutingScript,
                        FilePathLoadedFrom,
                        finalCodeWithLineNumbers, exp);
                }
            }
        }
        finally {
            // Runs on every exit path, including cache hits and exceptions, so the instance can
            // run again.
            _scriptIsRunning = false;
        }

        // We are done executing the script.
        return _runResult;
    }

    /// <summary>
    ///     Calculates a unique (within this application run at least) hash-code of the current text to execute.
    /// </summary>
    /// <returns></returns>
    private int calculateCurrentRunStringHash() {
        // Null parts become empty, so a null and an empty UsingString hash alike; for example
        // UsingString null and script x give the text -x-0. On .NET string.GetHashCode is
        // randomized per process, so the value only means something within one process, like the
        // in-memory cache.
        var t = $"{UsingString ?? string.Empty}-{_runString ?? string.Empty}-{0}";
        var hash = t.GetHashCode();

        return hash;
    }

    /// <summary>
    ///     Returns a new temporary file name (that will not exist). The caller should ensure to create sthe desired output a
    ///     tthe original path, or delete the returned path after use.
    /// </summary>
    /// <returns></returns>
    private FileInfo getAddTemporaryFilePath(string extension) {
        // Names look like P(4120)-93817245.cs: the process prefix, then the absolute value of a
        // GUID hash, then the extension.
        return TempBasePath.CombineFile(tempFilePrefixCurrentInstance +
                                        Math.Abs(Guid.NewGuid().GetHashCode()) +
                                        extension);
    }

    /// <summary>
    /// Each access rebuilds the path of the compiled-files folder under the system temp directory
    /// and calls CheckCreate on it.
    /// </summary>
    private static DirectoryInfo TempBasePath =>
        new DirectoryInfo(Path.GetTempPath()).CombineDirectory("GARRAVIO-Compiled").CheckCreate();

    /// <summary>
    /// Run does not call this. A file is deleted when its name carries the id of no running
    /// process; a file without an id is deleted once it was last written over a day ago. For
    /// example P(4120)-5.dll goes as soon as no process 4120 exists, while notes.txt waits a day.
    /// </summary>
    public static void CleanupPreviousTemporaryAssemblies() {
        var allFiles = TempBasePath.GetFiles();

        var minDate = DateTime.Now.AddDays(-1);
        // The process list is taken once before filtering, and every file is checked against that
        // snapshot.
        var processes = Process.GetProcesses();

        // Start again on temporary data directory
        allFiles.Where(file => {
            var processID = parseProcessID(file.Name);
            if (processID <= 0) {
                return file.LastWriteTime <= minDate;
            }

            return !processExists(processes, processID);
        }).ForEach(file => {
            // Delete safely (if someone uses it at the same time then we have the problem..,...
            file.SafeDelete();
        });
    }

    /// <summary>
    /// An id of zero or less never counts as running.
    /// </summary>
    private static bool processExists(IEnumerable<Process> processes, int processID) =>
        processID > 0 && processes.Any(x => x.Id == processID);

    /// <summary>
    /// Returns 0 when the name has no P(digits) part, which the cleanup filter treats as a file
    /// without an owning process.
    /// </summary>
    private static int parseProcessID(string name) {
        var rx = Regex.Match(name, @"P\(([0-9]+)\)");

        if (!rx.Success) {
            return 0;
        }

        return ConvertHelper.ToInt32(rx.Groups[1].Value);
    }

    /// <summary>
    /// Prefixes each line with its 1-based number padded to three digits; for example lines a and b
    /// become 001: a and 002: b. Numbers beyond 999 simply grow wider, and only Environment.NewLine
    /// separates lines; null or empty input is returned unchanged.
    /// </summary>
    private static string generateLineNumbers(string code) {
        if (string.IsNullOrEmpty(code)) {
            return code;
        }

        var lines = code.Split([Environment.NewLine], StringSplitOptions.None);
        var result = new List<string>();
        var i = 0; // Init at 0

        foreach (var line in lines) {
            var l = $"{i + 1:000}: {line}";

            result.Add(l);

            // Next number
            ++i;
        }

        return string.Join(Environment.NewLine, result.ToArray());
    }

    /// <summary>
    ///     Gets the run string with or without line numbers.
    /// </summary>
    /// <returns></returns>
    public string GetRunString(bool withLineNumbers = true, int errorInLine = 0) {
        // Without numbers the raw script is returned with no block folding; null becomes empty.
        if (!withLineNumbers) {
            // Good day.
            return _runString ?? string.Empty;
        }

        // These numbers are script line numbers, not the wrapper-inclusive numbers of the compiled
        // source, and errorInLine is compared against them.
        var lines = GetRawLines(_runString, errorInLine);

        var s = string.Empty;

        // Each displayed line adds one output line: a folded block start prints the hidden-lines
        // text, an expanded block start and end print the block marker texts, and other lines
        // print as 001: content. Lines with DisplayLine false add nothing.
        if (lines.Any()) {
            foreach (var line in lines) {
                if (line.DisplayLine) {
                    if (line.IgnoreBlockStart) {
                        if (line.ExpandBlock) {
                            var fmt1 =
                                SybeNix.DynamicScripting.Properties.Resources
                                    .DynamicScripting_Str_BaseInterpreter_BlockStart ?? "";
                            s += fmt1 + Environment.NewLine;
                        }
                        else {
                            var fmt =
                                SybeNix.DynamicScripting.Properties.Resources
                                    .DynamicScripting_Str_BaseInterpreter_HiddenLines ?? "";
                            s += fmt + Environment.NewLine;
                        }
                    }
                    else if (line.IgnoreBlockEnd) {
                        var fmt = SybeNix.DynamicScripting.Properties.Resources
                                      .DynamicScripting_Str_BaseInterpreter_BlockEnd ??
                                  "";
                        s += fmt + Environment.NewLine;
                    }
                    else {
                        var fmt = $"{line.LineNumber:000}: {line.LineContent}";
                        s += fmt + Environment.NewLine;
                    }
                }
            }
        }

        return s;
    }

    /// <summary>
    ///     Expands all includes i nthe text, recursively.
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public string ExpandIncludes(string text) {
        // Recursion starts at depth 0; DoExpandIncludes enforces the nesting limit.
        return DoExpandIncludes(text, 0);
    }

    private static void doDispose() { }

    /// <summary>
    /// Lines are cut at Environment.NewLine only; a final line without a trailing newline is still
    /// returned.
    /// </summary>
    private static IList<LineInfo> GetRawLines(string runString, int errorInLine) {
        // A null script yields an empty list.
        runString ??= string.Empty;
        if (runString.Length > 0 && !runString.EndsWith(Environment.NewLine, StringComparison.Ordinal)) {
            runString += Environment.NewLine;
        }
        var result = new List<LineInfo>();

        var pos = 0;
        var lastPos = 0;

        var lineNo = 1;
        var blockCntr = 0;

        // Markers count only if both the begin and end texts occur somewhere in the script; with
        // only one of them present every line is treated as ordinary and shown.
        var containsBlocks = runString.Contains("{{OmitSourceOutput:Begin}}") &&
                             runString.Contains("{{OmitSourceOutput:End}}");

        // blockCntr is the current nesting depth, while blockCount counts every begin marker and
        // sets how many passes the matching loop below makes.
        var blockCount = 0;

        // Each iteration takes the text between the previous and the next newline; a line holding
        // both markers raises and lowers the depth in the same step.
        while ((pos = runString.IndexOf(Environment.NewLine, pos, StringComparison.Ordinal)) != -1) {
            var line = runString.Substring(lastPos, pos - lastPos);

            var blockStart = false;
            var blockEnd = false;

            if (containsBlocks) {
                if (line.IndexOf("{{OmitSourceOutput:Begin}}", StringComparison.Ordinal) >= 0) {
                    ++blockCount;
                    blockStart = true;
                    ++blockCntr;
                }

                if (line.IndexOf("{{OmitSourceOutput:End}}", StringComparison.Ordinal) >= 0) {
                    blockEnd = true;
                    --blockCntr;
                }
            }

            // IgnoreLevel is the depth after this line's markers, so a begin line records its new
            // depth and an end line the depth it returns to. Example: a, Begin, x, End, b give
            // levels 0, 1, 1, 0, 0; DisplayLine is true for a, the outermost Begin and b, and
            // false for x and End.
            var li = new LineInfo {
                LineContent = line,
                IgnoreLevel = blockCntr,
                LineNumber = lineNo,
                IgnoreBlockStart = blockStart,
                IgnoreBlockEnd = blockEnd,
                DisplayLine = (blockCntr == 0 && !blockStart && !blockEnd)
                              || (blockCntr == 1 & blockStart)
            };
            result.Add(li);

            pos += Environment.NewLine.Length;
            lastPos = pos;
            ++lineNo;
        }

        // Populate matching end blocks
        for (var blockNr = 0; blockNr < blockCount; ++blockNr) {
            // find line with start
            var pos1 = 0;
            // Finds the first begin line at depth blockNr+1; if none exists, pos1 ends at
            // result.Count and the search below does nothing.
            for (; pos1 < result.Count; ++pos1) {
                var blockStart = result[pos1].IgnoreBlockStart;
                var ignoreLevel = result[pos1].IgnoreLevel;
                if (blockStart) {
                    if (ignoreLevel == blockNr + 1) {
                        break;
                    }
                }
            }

            for (var pos2 = pos1; pos2 < result.Count; ++pos2) {
                if (result[pos2].IgnoreBlockEnd && result[pos2].IgnoreLevel == blockNr) {
                    result[pos1].MatchingIgnoreBlockEndLineNumber = pos2 + 1;
                    break;
                }
            }
        }

        if (errorInLine > 0) {
            var blockLevel = 0;
            // Show all lines starting from the start of a block!
            // "{{OmitSourceOutput:End}}"
            foreach (var line in result) {
                if (line.IgnoreBlockStart && errorInLine >= line.LineNumber &&
                    errorInLine <= line.MatchingIgnoreBlockEndLineNumber) {
                    // Expand this block, as it caused the error
                    var idx = line.MatchingIgnoreBlockEndLineNumber - 1;

                    line.ExpandBlock = true;
                    result[idx].ExpandBlock = true;

                    line.DisplayLine = true;
                    result[idx].DisplayLine = true;

                    ++blockLevel;
                }
                else if (line is {IgnoreBlockEnd: true, ExpandBlock: true}) {
                    --blockLevel;
                }

                if (blockLevel > 0) {
                    line.DisplayLine = true;
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    ///     Initial "library" of things we know.
    /// </summary>
    /// <returns></returns>
    protected string GetAdvancedLibrary() {
        var sb = new StringBuilder();

        // The library is enclosed in begin and end markers, so GetRunString folds it into one
        // hidden-lines entry unless an error line falls inside it.
        sb.AppendLine("// ------------- {{OmitSourceOutput:Begin}} --------------");
        sb.AppendLine("");

        sb.AppendLine("");

        if (_user != null) {
            sb.AppendLine(_user.GetAdvancedLibrary());
        }

        sb.AppendLine("// ------------- {{OmitSourceOutput:End}} --------------");

        return sb.ToString();
    }

    /// <summary>
    ///     DoExpands the includes.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="depth">The depth - used to avoid too deep nesting</param>
    /// <returns></returns>
    /// <exception cref="System.ApplicationException">
    ///     Nesting depth of the includes is too deep!
    /// </exception>
    private string DoExpandIncludes(string text, int depth) {
        // Text without the tag prefix is returned as is, which also ends the recursion.
        if (!text.Contains("[scriptInclude")) {
            return text;
        }

        // Make sure we are not too deep - avoid infinite recursion.
        if (depth > 30) {
            throw new ApplicationException(
                SybeNix.DynamicScripting.Properties.Resources.DynamicScripting_Str_BaseInterpreter_NestingDepthOfTheIncludesIsTooDeep);
        }

        var ret = text;

        // Matches are taken once from the incoming text. Replace swaps every occurrence of a tag's
        // exact text, so repeated identical tags are all filled on the first match; later
        // identical matches still call OnNeedInclude but find nothing left to replace.
        var matches = _rxScriptInclude.Matches(ret);
        foreach (Match m in matches) {
            // groups[0] is the whole tag, groups[1] the type and groups[2] the source; both
            // captures succeed whenever the tag matches, even when empty.
            var groups = GetEffectiveMatchGroups(m);

            // Read the source and pass it on to the 'InterpreterUser'
            if (_user != null) {
                var includedText = _user.OnNeedInclude(groups[1].Value, groups[2].Value);
                // The included text is expanded before insertion, so nested includes resolve
                // depth-first.
                var result = DoExpandIncludes(includedText, depth + 1);
                ret = ret.Replace(m.Value, result);
            }
            else {
                // Without a user the tag is removed, leaving no trace in the script.
                ret = ret.Replace(m.Value, string.Empty);
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the successful groups in order, or an empty list for a null or failed match;
    /// skipping failed groups shifts the indices of later ones, which only matters for patterns
    /// with optional groups.
    /// </summary>
    public static List<Group> GetEffectiveMatchGroups(Match match) {
        var groups = new List<Group>();
        if (match != null && match.Success) {
            groups.AddRange(match.Groups.Cast<Group>().Where(group => group.Success));
        }

        return groups;
    }

    public void Write(object text) {
        // ConvertHelper.ToString turns the object into text before it is appended to the buffer
        // Run returns.
        _runResult += ConvertHelper.ToString(text);
    }

    /// <summary>
    /// The appended newline is Environment.NewLine, so output line endings follow the platform.
    /// </summary>
    public void WriteLine(object text) {
        Write(text);
        _runResult += Environment.NewLine;
    }

    public void InternalLogDebug(string text) { }
    public void InternalLogInfo(string text) { LogCentral.Current.LogInfo(text); }
    public void InternalLogWarn(string text) { LogCentral.Current.LogWarn(text); }
    public void InternalLogError(string text) { LogCentral.Current.LogError(text); }
    public void InternalLogFatal(string text) { LogCentral.Current.LogFatal(text); }

    // ReSharper disable once UnusedAutoPropertyAccessor.Local
    private sealed class CompiledAssemblyInfo {
        /// <summary>
        /// Stored with the texts below so a cache hit can compare the exact using and script texts
        /// and reject a different script that shares the hash.
        /// </summary>
        public required Type CompiledType { get; init; }
        public FileInfo FilePathLoadedFrom { get; init; }
        /// <summary>
        /// Kept so an execution failure of a cached type can still report the numbered source.
        /// </summary>
        public string FinalCodeWithLineNumbers { get; init; }
        public string RunString { get; init; }
        public string UsingString { get; init; }
    }

    /// <summary>
    ///     The assemblies that are compiled are cached here, using the following properties:
    ///     <code>Key= hash(usingString, runString) Value=compiled assembly information</code>
    ///     
    ///     Don't try to unload the compiled assemblies from memory;
    ///     It is impossible according to https://stackoverflow.com/questions/1564032/how-to-unload-an-assembly-from-an-appdomain
    /// </summary>
    private static readonly ConcurrentDictionary<int, CompiledAssemblyInfo> _cacheForCompiledAssemblies = new();
}
